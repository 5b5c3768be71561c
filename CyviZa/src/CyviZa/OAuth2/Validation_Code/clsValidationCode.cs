/*
 * Asks the server for an OAuth2 validation code for one home with a POST that has no body,
 * authorized by a bearer header. createDo parses the JSON reply into Data and returns it. A
 * WebException triggers one repeat of the call, guarded by Reafirmation. After that, a connect
 * failure is reported in Data while other failures return null.
 */
using Core.Errors;
using System;
using System.IO;
using System.Net;
using Core.Environment;
using Newtonsoft.Json;

namespace CyviZa.OAuth2.Validation_Code
{
    public class clsValidationCode : IDisposable
    {
        private Boolean Reafirmation = false;
        public Remote_Data Data = new Remote_Data();

        public Remote_Data createDo(String Bearer,
                                    int Id_Home)
        {
            try
            {
                // Id_Home is formatted with ToString, so 12 gives the path segment homes/12. Zero
                // or negative ids are sent as they are.
                var ruta = "https://api.home-service.example:" + clsEnvironment.Port + "/hope/" + clsEnvironment.Version + "/homes/" + Id_Home.ToString() + "/oauth2/validation";
                var request = WebRequest.Create(ruta) as HttpWebRequest;

                ServicePointManager.DefaultConnectionLimit = 20;

                request.Method = "POST";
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
                        ServerValidationCode svc = new ServerValidationCode();
                        // If the reply is empty, this yields null and the next line throws. The
                        // general catch then returns null without retrying.
                        svc = JsonConvert.DeserializeObject<ServerValidationCode>(response);
                        Data = svc.Remote_Data;
                        wResp.Close();
                        sr.Close();

                        svc = null;
                        request = null;

                        return Data;
                    }
                }
            }
            catch (WebException webEx)
            {
                // Set once and never reset, so only the first WebException in this instance's life
                // is retried.
                if (!Reafirmation)
                {
                    Reafirmation = true;

                    return createDo(Bearer, Id_Home);
                }

                if (webEx.Status == WebExceptionStatus.ConnectFailure)
                {
                    // The ids are zeroed so a caller cannot mistake values left from an earlier
                    // success for a valid result. Ack false and the clsErrorCode error mark the
                    // failure.
                    Data.Id_User = 0;
                    Data.Id_Home = 0;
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
