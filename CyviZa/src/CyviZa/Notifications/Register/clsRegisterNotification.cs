/*
 * Registers a device token by sending a POST with no body, a bearer header and every parameter in
 * the query string. registerDo parses the JSON reply, stores it in the public Data field and
 * returns it. A WebException causes one repeat of the whole call, guarded by Reafirmation. If the
 * repeat also fails, a connect failure is reported through Data.Error and any other failure
 * returns null.
 */
using Core.Errors;
using System;
using System.IO;
using System.Net;
using Core.Environment;
using Newtonsoft.Json;

namespace CyviZa.Notifications.Register
{
    public class clsRegisterNotification : IDisposable
    {
        /// <summary>
        /// Set on the first WebException and never cleared. Each instance therefore repeats a
        /// request at most once in its lifetime.
        /// </summary>
        private Boolean Reafirmation = false;
        public Remote_Data Data = new Remote_Data();

        public Remote_Data registerDo(int Id_User,
                                      String Bearer,
                                      String Device_Token,
                                      String System,
                                      int Version = 0,
                                      String Env = null)
        {
            try
            {
                // Query values are appended as given, with no escaping. A null Env leaves an empty
                // env= at the end of the URL.
                var ruta = "https://api.home-service.example:" + clsEnvironment.Port + "/hope/" + clsEnvironment.Version + "/notifications/register?device_token=" + Device_Token + "&so=" + System + "&version=" + Version.ToString() + "&env=" + Env;
                var request = WebRequest.Create(ruta) as HttpWebRequest;

                ServicePointManager.DefaultConnectionLimit = 20;

                request.Method = "POST";
                request.Timeout = 6000;
                request.KeepAlive = false;
                request.Proxy = null;
                request.ReadWriteTimeout = 9000;
                request.ContentType = "text/html; charset=utf-8";
                request.ContentLength = 0;
                request.PreAuthenticate = true;

                request.Headers.Add("Authorization", "Bearer " + Bearer);

                // GetResponse throws WebException for connection errors, timeouts and non-success
                // HTTP statuses, so all of them go to the retry branch.
                using (WebResponse wResp = request.GetResponse())
                {
                    using (StreamReader sr = new StreamReader(wResp.GetResponseStream()))
                    {
                        String response = sr.ReadToEnd().Trim();
                        ServerRegisterNotification serverRegisterNotification = new ServerRegisterNotification();
                        // An empty reply deserializes to null, so the next line throws
                        // NullReferenceException. The general catch turns that into null, with no
                        // retry.
                        serverRegisterNotification = JsonConvert.DeserializeObject<ServerRegisterNotification>(response);
                        Data = serverRegisterNotification.Remote_Data;
                        wResp.Close();
                        sr.Close();

                        serverRegisterNotification = null;
                        request = null;

                        return Data;
                    }
                }
            }
            catch (WebException webEx)
            {
                // The repeat runs its own error handling. With the flag now set, its failures fall
                // through to the checks below.
                if (!Reafirmation)
                {
                    Reafirmation = true;

                    return registerDo(Id_User, Bearer, Device_Token, System, Version, Env);
                }

                // The existing Data object, which may still hold an earlier successful reply, is
                // changed in place: Ack false, plus an Error filled from clsErrorCode.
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
