/*
 * Fetches the caller's OAuth2 connections with a GET carrying only a bearer header. getDo parses
 * the JSON reply into Data and returns it. A WebException causes a single repeat, guarded by
 * Reafirmation, and after that a connect failure is reported through Data.Error. Other failures,
 * including an empty or malformed reply, return null.
 */
using Core.Errors;
using System;
using System.IO;
using System.Net;
using Core.Environment;
using Newtonsoft.Json;

namespace CyviZa.OAuth2.Get_Connections
{
    public class clsGetConnections : IDisposable
    {
        /// <summary>
        /// Set on the first WebException and never cleared, so the retry is available once per
        /// instance.
        /// </summary>
        private Boolean Reafirmation = false;
        public Remote_Data Data = new Remote_Data();

        public Remote_Data getDo(String Bearer)
        {
            try
            {
                // The URL depends only on clsEnvironment. Port and Version, read on every call,
                // decide which server endpoint is hit.
                var ruta = "https://api.home-service.example:" + clsEnvironment.Port + "/hope/" + clsEnvironment.Version + "/oauth2";
                var request = WebRequest.Create(ruta) as HttpWebRequest;

                ServicePointManager.DefaultConnectionLimit = 20;

                request.Method = "GET";
                request.Timeout = 6000;
                request.KeepAlive = false;
                request.Proxy = null;
                request.ReadWriteTimeout = 9000;
                request.ContentLength = 0;
                request.PreAuthenticate = true;

                request.Headers.Add("Authorization", "Bearer " + Bearer);

                // Any WebException here goes to the retry branch, including HTTP error statuses as
                // well as timeouts from the 6 s response limit and the 9 s read limit.
                using (WebResponse wResp = request.GetResponse())
                {
                    using (StreamReader sr = new StreamReader(wResp.GetResponseStream()))
                    {
                        String response = sr.ReadToEnd().Trim();
                        ServerGetConnections serverGetConnections = new ServerGetConnections();
                        serverGetConnections = JsonConvert.DeserializeObject<ServerGetConnections>(response);
                        Data = serverGetConnections.Remote_Data;
                        wResp.Close();
                        sr.Close();

                        serverGetConnections = null;
                        request = null;

                        return Data;
                    }
                }
            }
            catch (WebException webEx)
            {
                // Run the whole call once more. The repeat's own catch handles its failure.
                if (!Reafirmation)
                {
                    Reafirmation = true;

                    return getDo(Bearer);
                }

                if (webEx.Status == WebExceptionStatus.ConnectFailure)
                {
                    // The list is cleared so callers cannot read a stale Connection_Data from an
                    // earlier success next to the new error.
                    Data.Connection_Data = null;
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
