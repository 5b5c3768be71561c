/*
 * Removes an OAuth2 connection by sending an HTTP DELETE with a bearer header, with the validation
 * code as the last path segment. createDo parses the JSON reply into Data and returns it. A
 * WebException causes one repeat of the call, and after that only a connect failure is turned into
 * an error payload. Parse failures and other exceptions return null.
 */
using Core.Errors;
using System;
using System.IO;
using System.Net;
using Core.Environment;
using Newtonsoft.Json;

namespace CyviZa.OAuth2.Delete_Connection
{
    public class clsDeleteConnection : IDisposable
    {
        /// <summary>
        /// Set on the first WebException and never reset, so a second failing call on the same
        /// instance gets no repeat.
        /// </summary>
        private Boolean Reafirmation = false;
        public Remote_Data Data = new Remote_Data();

        public Remote_Data createDo(String Bearer,
                                    String Validation_Code)
        {
            try
            {
                // Validation_Code goes into the path unescaped. A null code leaves the URL ending
                // in /oauth2/.
                var ruta = "https://api.home-service.example:" + clsEnvironment.Port + "/hope/" + clsEnvironment.Version + "/oauth2/" + Validation_Code;
                var request = WebRequest.Create(ruta) as HttpWebRequest;

                ServicePointManager.DefaultConnectionLimit = 20;

                // Despite the method name, the verb is DELETE. There is no body, hence
                // ContentLength 0.
                request.Method = "DELETE";
                request.Timeout = 6000;
                request.KeepAlive = false;
                request.Proxy = null;
                request.ReadWriteTimeout = 9000;
                request.ContentLength = 0;
                request.PreAuthenticate = true;

                request.Headers.Add("Authorization", "Bearer " + Bearer);

                using (WebResponse wResp = request.GetResponse())
                {
                    using (StreamReader sr = new StreamReader(wResp.GetResponseStream()))
                    {
                        String response = sr.ReadToEnd().Trim();
                        ServerDeleteConnection serverDeleteConnection = new ServerDeleteConnection();
                        serverDeleteConnection = JsonConvert.DeserializeObject<ServerDeleteConnection>(response);
                        Data = serverDeleteConnection.Remote_Data;
                        wResp.Close();
                        sr.Close();

                        serverDeleteConnection = null;
                        request = null;

                        return Data;
                    }
                }
            }
            catch (WebException webEx)
            {
                // First WebException: run the whole request once more. Whatever the repeat returns
                // or reports is passed straight back.
                if (!Reafirmation)
                {
                    Reafirmation = true;

                    return createDo(Bearer, Validation_Code);
                }

                // The repeat failed to connect. The current Data object gets Ack false and an
                // error from clsErrorCode. Timeouts and HTTP error statuses return null instead.
                if (webEx.Status == WebExceptionStatus.ConnectFailure)
                {
                    Data.Ack = false;
                    Data.Error = new Error();
                    Data.Error.Code = clsErrorCode.CONNECT_FAILURE;
                    Data.Error.Error_Message = clsErrorCode.getErrorMessage(756);

                    return Data;
                }

                return null;
            }
            catch
            {
                return null;
            }
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
