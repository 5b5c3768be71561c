/*
 * Replaces a device's notification token on the remote service with an authenticated PUT and
 * returns the server's acknowledgement as Remote_Data. refreshDo puts the new and old tokens,
 * system, version and environment in the query, parses the reply through ServerRefreshNotification
 * and stores it in the public Data field. One resend is allowed per instance after a WebException;
 * once it is used, a connection failure comes back as Data marked with an error and every other
 * failure as null.
 */
using System;
using System.IO;
using System.Net;
using Newtonsoft.Json;

namespace CyviZa.Notifications.Refresh
{
    public class clsRefreshNotification : IDisposable
    {
        /// <summary>
        /// Never cleared, so only the first failing call on an instance is resent.
        /// </summary>
        bool Reafirmation = false;
        public Remote_Data Data = new Remote_Data();

        public Remote_Data refreshDo(int Id_User, string Bearer, string Device_Token, string Old_Token, string System, int Version = 0, string Env = null)
        {
            try
            {

                // With the defaults the query ends in &version=0&env=, because concatenating a
                // null string adds nothing.
                string url = "https://api.service.example:" + Core.Environment.clsEnvironment.Port + "/" + "hope/" + Core.Environment.clsEnvironment.Version + "/notifications/refresh?device_token=" + Device_Token + "&old_token=" + Old_Token + "&so=" + System + "&version=" + Version.ToString() + "&env=" +Env;

                HttpWebRequest _HttpWebRequest = WebRequest.Create(url) as HttpWebRequest;

                ServicePointManager.DefaultConnectionLimit = 20;

                _HttpWebRequest.Method = "PUT";
                _HttpWebRequest.Timeout = 6000;
                _HttpWebRequest.KeepAlive = false;
                _HttpWebRequest.Proxy = null;
                _HttpWebRequest.ReadWriteTimeout = 9000;
                // Declares an empty body for the PUT, which writes no request stream.
                _HttpWebRequest.ContentLength = 0;

                _HttpWebRequest.PreAuthenticate = true;
                _HttpWebRequest.Headers.Add("Authorization", "Bearer " + Bearer); 

                #region ERRORES DE CONEXIÓN

                // Connection failures, timeouts and HTTP error statuses all surface here as
                // WebException.
                using (WebResponse _Response = _HttpWebRequest.GetResponse())
                {
                    using (StreamReader _Stream = new StreamReader(_Response.GetResponseStream()))
                    {
                        //Leemos la respuesta
                        string _Response_Json = _Stream.ReadToEnd().Trim();

                        ServerRefreshNotification _RESPONSE = new ServerRefreshNotification();
                        _RESPONSE = JsonConvert.DeserializeObject<ServerRefreshNotification>(_Response_Json);

                        // If the body is empty or JSON null, _RESPONSE is null and this line
                        // throws, ending in the general catch and a null result.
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

                if (Reafirmation == false)
                {
                    Reafirmation = true;
                    return refreshDo(Id_User, Bearer, Device_Token, Old_Token, System, Version, Env);
                }

                #endregion

                #region CONNECT ERROR

                // Only this status produces an error object; the message is fetched by the fixed
                // number 756 and the code comes from CONNECT_FAILURE.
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

                // Non-web exceptions, such as malformed JSON, return null.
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

    public class Remote_Data
    {
        public Error Error = null;
        /// <summary>
        /// Defaults to false, so a Remote_Data without Ack reads as not acknowledged.
        /// </summary>
        public Boolean Ack = false;
    }

    public class ServerRefreshNotification
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }

    public class JRefreshNotification
    {
        /// <summary>
        /// Returns null if parsing throws or yields null; a reply lacking Remote_Data gives the
        /// default instance with Ack false.
        /// </summary>
        public Remote_Data unzip(string JSON)
        {
            try
            {
                ServerRefreshNotification _ServerRefreshNotification = new ServerRefreshNotification();
                _ServerRefreshNotification = JsonConvert.DeserializeObject<ServerRefreshNotification>(JSON);

                return _ServerRefreshNotification.Remote_Data;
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
