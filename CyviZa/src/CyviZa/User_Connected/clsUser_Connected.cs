/*
 * Records a user's connection to a home through a bearer-authenticated POST that has no body, with
 * the date carried in the query string. setDo sends the request, deserializes the reply into
 * ServerUserConnected and keeps its Remote_Data, which carries only Ack and Error, in the Data
 * field. A WebException leads to one retry per instance, so the POST can be sent twice. After
 * that, a connect failure returns Data with an error, and other failures return null.
 * JUserConnected builds and parses the matching JSON on its own.
 */
using System;
using System.IO;
using System.Net;
using Newtonsoft.Json;

namespace CyviZa.User_Connected
{
    public class User_Connected : IDisposable
    {
        /// <summary>
        /// Set on the first WebException and never cleared by the code shown, so only an instance's
        /// first failing call gets a retry.
        /// </summary>
        bool Reafirmation = false;
        public Remote_Data Data = new Remote_Data();

        public Remote_Data setDo(int Id_User, string Bearer, int Id_Home, string Date)
        {
            try
            {
                
                // Port and version come from clsEnvironment; the path is singular "connection".
                string url = "https://api.service.example:" + Core.Environment.clsEnvironment.Port + 
                    "/" + "hope"+"/"+  Core.Environment.clsEnvironment.Version +"/homes/" + Convert.ToString(Id_Home) + "/connection?date="+Date;

                HttpWebRequest _HttpWebRequest = WebRequest.Create(url) as HttpWebRequest;

                ServicePointManager.DefaultConnectionLimit = 20;

                _HttpWebRequest.Method = "POST";
                _HttpWebRequest.Timeout = 6000;
                _HttpWebRequest.KeepAlive = false;
                _HttpWebRequest.Proxy = null;
                _HttpWebRequest.ReadWriteTimeout = 9000;
                // Nothing is written to the request stream, so the body is declared empty. Id_User
                // and Date reach the server only through the URL and the token.
                _HttpWebRequest.ContentLength = 0;

                _HttpWebRequest.PreAuthenticate = true;
                _HttpWebRequest.Headers.Add("Authorization", "Bearer " + Bearer);

                #region ERRORES DE CONEXIÓN

                // Non-success HTTP statuses throw here as a WebException with status
                // ProtocolError. After the retry they end in the null branch, not in the error
                // object.
                using (WebResponse _Response = _HttpWebRequest.GetResponse())
                {
                    using (StreamReader _Stream = new StreamReader(_Response.GetResponseStream()))
                    {
                        //Leemos la respuesta
                        string _Response_Json = _Stream.ReadToEnd().Trim();

                        ServerUserConnected _RESPONSE = new ServerUserConnected();
                        _RESPONSE = JsonConvert.DeserializeObject<ServerUserConnected>(_Response_Json);

                        // A reply without a Remote_Data key keeps the default instance, with Ack
                        // false and Error null. That looks like a refusal that carries no error
                        // details.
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

                // The retry repeats the POST with the same Date. If it also fails, the nested call
                // checks its own exception's status, and that result is returned unchanged.
                if (Reafirmation == false)
                {
                    Reafirmation = true;
                    return setDo(Id_User, Bearer, Id_Home,Date);
                }

                #endregion

                #region CONNECT ERROR

                // On ConnectFailure the object currently in Data is changed in place. It may be
                // the object from an earlier successful reply, whose Ack is then overwritten to
                // false.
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
                    return null;
                }

                #endregion

            }
            catch
            {
                #region GENERAL CATCH

                // Parse failures and any other exception that is not a WebException return null.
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
    /// Newtonsoft fills Ack and Error from keys with the same names. Keys that are missing keep
    /// false and null.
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

    public class RequestUserConnected
    {
        public User_Data User_Data = new User_Data();
        public Home_Data Home_Data = new Home_Data();
    }

    public class ServerUserConnected
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }

    public class JUserConnected
    {
        /// <summary>
        /// Example: zip(3, 5, null) gives
        /// {"User_Data":{"Id_User":5,"Date_Connected":null},"Home_Data":{"Id_Home":3}}, because
        /// Newtonsoft writes null fields by default.
        /// </summary>
        public string zip(int Id_Home,int Id_User,string Date)
        {
            RequestUserConnected _RequestUserConnected = new RequestUserConnected();
                               _RequestUserConnected.User_Data.Id_User = Id_User;
                               _RequestUserConnected.User_Data.Date_Connected = Date;
                                _RequestUserConnected.Home_Data.Id_Home = Id_Home;


            return JsonConvert.SerializeObject(_RequestUserConnected);
        }

        /// <summary>
        /// Returns null if the JSON cannot be parsed, or if it deserializes to null and reading
        /// Remote_Data throws.
        /// </summary>
        public Remote_Data unzip(string JSON)
        {
            try
            {
                ServerUserConnected _ServerUserConnected = new ServerUserConnected();
                _ServerUserConnected = JsonConvert.DeserializeObject<ServerUserConnected>(JSON);

                return _ServerUserConnected.Remote_Data;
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
