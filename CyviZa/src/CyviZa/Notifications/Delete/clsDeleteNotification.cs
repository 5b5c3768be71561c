/*
 * Asks the remote service, with an authenticated DELETE, to remove the notification registration
 * for a device token and operating system, and returns the server's acknowledgement as
 * Remote_Data. deleteDo sends the request, parses the body through ServerDeleteNotification and
 * keeps the result in the public Data field. The first WebException on an instance triggers one
 * resend; after that, a connection failure marks Data with an error and any other failure returns
 * null.
 */
using System;
using System.IO;
using System.Net;
using Newtonsoft.Json;

namespace CyviZa.Notifications.Delete
{
    public class clsDeleteNotification :IDisposable
    {
        bool Reafirmation = false;
        public Remote_Data Data = new Remote_Data();

        public Remote_Data deleteDo(int Id_User, string Bearer, string Device_Token, string System)
        {
            try
            {

                // Port and version come from clsEnvironment; Device_Token and System are appended
                // to the query as given.
                string url = "https://api.service.example:" + Core.Environment.clsEnvironment.Port + "/" + "hope/" + Core.Environment.clsEnvironment.Version + "/notifications/delete?device_token=" + Device_Token +"&so="+ System;

                HttpWebRequest _HttpWebRequest = WebRequest.Create(url) as HttpWebRequest;

                // Process-wide cap on concurrent connections per host, reassigned before every
                // request.
                ServicePointManager.DefaultConnectionLimit = 20;

                _HttpWebRequest.Method = "DELETE";
                // 6000 ms bounds the wait for the response, 9000 ms each read of the body stream.
                _HttpWebRequest.Timeout = 6000;
                _HttpWebRequest.KeepAlive = false;
                _HttpWebRequest.Proxy = null;
                _HttpWebRequest.ReadWriteTimeout = 9000;
                _HttpWebRequest.ContentType = "text/html; charset=utf-8";
                // The DELETE carries no body, so its length is declared as zero.
                _HttpWebRequest.ContentLength = 0;

                _HttpWebRequest.PreAuthenticate = true;
                _HttpWebRequest.Headers.Add("Authorization", "Bearer " + Bearer);

                #region ERRORES DE CONEXIÓN

                using (WebResponse _Response = _HttpWebRequest.GetResponse())
                {
                    using (StreamReader _Stream = new StreamReader(_Response.GetResponseStream()))
                    {
                        //Leemos la respuesta
                        string _Response_Json = _Stream.ReadToEnd().Trim();

                        ServerDeleteNotification _RESPONSE = new ServerDeleteNotification();
                        _RESPONSE = JsonConvert.DeserializeObject<ServerDeleteNotification>(_Response_Json);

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
                    // A new request is built on re-entry; since Reafirmation is now true, a second
                    // failure is handled by the nested call's own checks.
                    return deleteDo(Id_User,Bearer,Device_Token,System);
                }

                #endregion

                #region CONNECT ERROR

                if (ex.Status == WebExceptionStatus.ConnectFailure)
                {

                    // Marks the object currently in Data in place, so a result this instance
                    // returned before is changed as well.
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

                return null;

                #endregion
            }
        }
        /// <summary>
        /// Nothing is released; only finalization is suppressed.
        /// </summary>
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
        /// <summary>
        /// Defaults to true, so a response whose Remote_Data omits Ack counts as acknowledged.
        /// </summary>
        public Boolean Ack = true;
        public Error Error = null;
    }

    public class ServerDeleteNotification
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }

    public class JDeleteNotification
    {
        /// <summary>
        /// Gives null for unparseable or empty text; text without a Remote_Data member returns the
        /// initializer's default, whose Ack is true.
        /// </summary>
        public Remote_Data unzip(string JSON)
        {
            try
            {
                ServerDeleteNotification _ServerDeleteNotification = new ServerDeleteNotification();
                _ServerDeleteNotification = JsonConvert.DeserializeObject<ServerDeleteNotification>(JSON);

                return _ServerDeleteNotification.Remote_Data;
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
