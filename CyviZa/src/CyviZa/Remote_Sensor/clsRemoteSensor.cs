/*
 * Reads one window sensor with a GET carrying a bearer header, and returns the parsed Remote_Data
 * straight from the reply. The URL comes from clsEnvironment plus the home id, window id and
 * operation. Any exception triggers one repeat through the Reafirmation flag, and after that every
 * failure returns null.
 */
using System;
using System.IO;
using System.Net;
using Core.Environment;
using Newtonsoft.Json;

namespace CyviZa.Remote_Sensor
{
    public class clsRemoteSensor : IDisposable
    {
        /// <summary>
        /// Set on the first failure and never cleared, so an instance gets one retry in total.
        /// </summary>
        private Boolean Reafirmation = false;

        public Remote_Data getDo(int Id_User,
                                String Bearer,
                                int Id_Home,
                                int Op,
                                String Id_Window)
        {
            try
            {
                // Id_Window is not escaped. A null window id leaves an empty segment, as in
                // windows//requests.
                var ruta = "https://api.home-service.example:" + clsEnvironment.Port + "/hope/" + clsEnvironment.Version + "/homes/" + Convert.ToString(Id_Home) + "/windows/" + Id_Window + "/requests/sensors?op=" + Convert.ToString(Op);
                var request = WebRequest.Create(ruta) as HttpWebRequest;

                ServicePointManager.DefaultConnectionLimit = 120;

                request.Method = "GET";
                request.KeepAlive = false;
                request.Proxy = null;
                request.Timeout = 6000;
                request.ReadWriteTimeout = 6000;
                request.PreAuthenticate = true;

                request.Headers.Add("Authorization", "Bearer " + Bearer);

                using (WebResponse wResp = request.GetResponse())
                {
                    using (StreamReader sr = new StreamReader(wResp.GetResponseStream()))
                    {
                        String response = sr.ReadToEnd().Trim();
                        // An empty reply makes this null, so the next line throws and the catch
                        // retries.
                        var o = JsonConvert.DeserializeObject<ServerRemoteSensor>(response);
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
                // The catch takes every exception, including timeouts, HTTP errors and bad JSON,
                // so each of them gets the single repeat.
                if (!Reafirmation)
                {
                    Reafirmation = true;

                    return getDo(Id_User, Bearer, Id_Home, Op, Id_Window);
                }

                return null;
            }
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
