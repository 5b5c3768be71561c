/*
 * Fetches a window's multisensor readings for a home from a remote HTTPS endpoint using a bearer
 * token, and returns the Remote_Data part of the JSON reply. Any failure triggers one recursive
 * retry, and if that also fails the method returns null.
 */
using System;
using System.IO;
using System.Net;
using Newtonsoft.Json;

namespace CyviZa.Remote_Multisensor
{
    public class clsRemoteMultisensor : IDisposable
    {
        /// <summary>
        /// Set on the first failure and never cleared, so each instance retries at most once over
        /// its whole life, not once per call.
        /// </summary>
        private Boolean Reafirmation = false;

        public Remote_Data getDo(int Id_User,
                                String Bearer,
                                int Id_Home,
                                int Op,
                                String Id_Windows)
        {
            try
            {
                var ruta = "https://api.home-service.example:" + Core.Environment.clsEnvironment.Port + "/hope/" + Core.Environment.clsEnvironment.Version + "/homes/" + Convert.ToString(Id_Home) + "/windows/" + Id_Windows + "/requests/multisensors?op=" + Convert.ToString(Op);
                var request = WebRequest.Create(ruta) as HttpWebRequest;

                // This is a process-wide setting, so it changes the limit for every ServicePoint
                // created afterwards.
                ServicePointManager.DefaultConnectionLimit = 120;

                request.Method = "GET";
                request.KeepAlive = false;
                request.Proxy = null;
                // Both limits are in milliseconds: six seconds to get a response and six for each
                // read.
                request.Timeout = 6000;
                request.ReadWriteTimeout = 6000;
                request.PreAuthenticate = true;

                request.Headers.Add("Authorization", "Bearer " + Bearer);

                using (WebResponse wResp = request.GetResponse())
                {
                    using (StreamReader sr = new StreamReader(wResp.GetResponseStream()))
                    {
                        String response = sr.ReadToEnd().Trim();
                        var o = JsonConvert.DeserializeObject<ServerRemoteMultisensor>(response);
                        Remote_Data rd = o.Remote_Data;
                        wResp.Close();
                        sr.Close();

                        o = null;
                        request = null;

                        return rd;
                    }
                }
            }
            catch
            {
                if (!Reafirmation)
                {
                    Reafirmation = true;

                    // Uses the same arguments; the flag, already set, stops any further retry.
                    return getDo(Id_User, Bearer, Id_Home, Op, Id_Windows);
                }

                return null;
            }
        }

        /// <summary>
        /// Only suppresses finalization, since the class holds no resources to release.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
