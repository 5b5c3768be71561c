/*
 * Records a user's disconnection from a home through a bearer-authenticated PUT that has no body,
 * with the date passed in the query string. setDo sends the request, deserializes the reply into
 * ServerUserDisconnected and stores its Remote_Data, which holds only Ack and Error, in the shared
 * Data field. The first WebException on an instance triggers one recursive retry. After that, a
 * connect failure returns Data filled with an error code and message, and every other failure
 * returns null. JUserDisconnected builds request JSON and parses reply JSON using the same types,
 * independent of setDo.
 */
using System;
using System.IO;
using System.Net;
using Newtonsoft.Json;

namespace CyviZa.User_Disconnected
{
    public class User_Disconnected : IDisposable
    {
        /// <summary>
        /// Once true, later failures on this instance skip the retry. Nothing shown resets it.
        /// </summary>
        bool Reafirmation = false;
        public Remote_Data Data = new Remote_Data();

        public Remote_Data setDo(int Id_User, string Bearer, int Id_Home, string Date)
        {
            try
            {

                // Port and API version come from clsEnvironment, as in the connection call.
                string url = "https://api.service.example:" + Core.Environment.clsEnvironment.Port +
                              "/hope/" + Core.Environment.clsEnvironment.Version + "/homes/" + Convert.ToString(Id_Home) + "/disconnections?date="+Date;
                    

                HttpWebRequest _HttpWebRequest = WebRequest.Create(url) as HttpWebRequest;

                // This changes the per-host connection limit for the whole process, not just for
                // this request.
                ServicePointManager.DefaultConnectionLimit = 20;

                // PUT with ContentLength 0 sends an empty body. The request carries only the URL,
                // with Id_Home and Date, and the Authorization header.
                _HttpWebRequest.Method = "PUT";
                // The wait for GetResponse is capped at 6000 ms and each stream read at 9000 ms.
                // Expiry raises a WebException with status Timeout, which returns null after the
                // retry.
                _HttpWebRequest.Timeout = 6000;
                _HttpWebRequest.KeepAlive = false;
                _HttpWebRequest.Proxy = null;
                _HttpWebRequest.ReadWriteTimeout = 9000;
                _HttpWebRequest.ContentLength = 0;

                _HttpWebRequest.PreAuthenticate = true;
                _HttpWebRequest.Headers.Add("Authorization", "Bearer " + Bearer);


                #region ERRORES DE CONEXIÓN

                // Error statuses from the server throw a WebException here. Only a successful
                // reply reaches the parsing below.
                using (WebResponse _Response = _HttpWebRequest.GetResponse())
                {
                    using (StreamReader _Stream = new StreamReader(_Response.GetResponseStream()))
                    {
                        //Leemos la respuesta
                        string _Response_Json = _Stream.ReadToEnd().Trim();

                        ServerUserDisconnected _RESPONSE = new ServerUserDisconnected();
                        _RESPONSE = JsonConvert.DeserializeObject<ServerUserDisconnected>(_Response_Json);

                        // If the key is missing, Data keeps the default Remote_Data with Ack
                        // false. If the key is null in the JSON, Data becomes null and the caller
                        // receives null.
                        Data = _RESPONSE.Remote_Data;

                        //Cerramos la respuesta WEB
                        _Response.Close();

                        //Cerramos la lectura de Stream
                        _Stream.Close();

                        _RESPONSE = null;
                        _HttpWebRequest = null;

                        return Data;
                    }
                }

                #endregion
            }
            catch (WebException ex)
            {
                #region REAFIRMACIÓN

                // The first failure sets the flag and repeats the PUT. A second failure inside
                // that call goes straight to the status check below, which caps one call at two
                // requests.
                if (Reafirmation == false)
                {
                    Reafirmation = true;
                    return setDo(Id_User,Bearer,Id_Home,Date);
                }

                #endregion

                #region CONNECT ERROR

                // Only a failure to connect returns an object. The error code comes from
                // clsErrorCode, and the message comes from getErrorMessage with 756.
                if (ex.Status == WebExceptionStatus.ConnectFailure)
                {

                    Data.Ack = false;
                    Data.Error = new Error();
                    Data.Error.Code = Core.Errors.clsErrorCode.CONNECT_FAILURE;
                    Data.Error.Error_Message = Core.Errors.clsErrorCode.getErrorMessage(756);

                    return Data;
                }

                #endregion

                #region OTROS ERRORES

                else
                {
                    // Timeouts, HTTP error statuses and other WebException statuses all return
                    // null.
                    return null;
                }

                #endregion

            }
            catch
            {
                #region GENERAL CATCH

                // Any non-web exception, such as a malformed JSON body, returns null.
                return null;

                #endregion
            }
        }
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }

    public class Error
    {
        public int Code = 0;
        public string Error_Message = null;
    }

    public class Home_Data
    {
        public int Id_Home = 0;
    }

    /// <summary>
    /// Newtonsoft matches the reply's Ack and Error keys to these fields. Absent keys keep false
    /// and null.
    /// </summary>
    public class Remote_Data
    {
        public Boolean Ack = false;
        public Error Error = null;
    }

    public class User_Data
    {
        public int Id_User = 0;
        public string Date_Connected = null;
    }

    public class RequestUserDisconnected
    {
        public User_Data User_Data = new User_Data();
        public Home_Data Home_Data = new Home_Data();
    }

    public class ServerUserDisconnected
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }

    public class JUserDisconnected
    {
        /// <summary>
        /// Example: zip(3, 5, null) gives
        /// {"User_Data":{"Id_User":5,"Date_Connected":null},"Home_Data":{"Id_Home":3}}. The date
        /// goes in Date_Connected here too.
        /// </summary>
        public string zip(int Id_Home,int Id_User, string Date)
        {
            RequestUserDisconnected _RequestUserDisconnected = new RequestUserDisconnected();
                               _RequestUserDisconnected.User_Data.Id_User = Id_User;
                               _RequestUserDisconnected.User_Data.Date_Connected = Date;
                               _RequestUserDisconnected.Home_Data.Id_Home = Id_Home;


            return JsonConvert.SerializeObject(_RequestUserDisconnected);
        }

        /// <summary>
        /// Returns null if parsing throws, or if the JSON parses to null and reading Remote_Data
        /// throws.
        /// </summary>
        public Remote_Data unzip(string JSON)
        {
            try
            {
                ServerUserDisconnected _ServerUserDisconnected = new ServerUserDisconnected();
                _ServerUserDisconnected = JsonConvert.DeserializeObject<ServerUserDisconnected>(JSON);

                return _ServerUserDisconnected.Remote_Data;
            }
            catch
            {
                #region GENERAL CATCH

                return null;

                #endregion
            }
        }
    }
}
