/*
 * Fetches the alarm state of one home with an HTTPS GET and a bearer token, and returns the
 * deserialized Remote_Data. Port and API version come from clsEnvironment. Request settings and
 * the single retry follow the alert scan, but here the retry flag belongs to each instance and the
 * request objects are locals, so no lock is used. Dispose only suppresses finalization.
 */
using System;
using System.IO;
using System.Net;
using Newtonsoft.Json;

namespace CyviZa.Alarm_State
{
    public class AlarmState : IDisposable
    {
        //---------------------------------------
        private Boolean Reafirmation = false;
        //---------------------------------------
        public Remote_Data stateDo(Int32 Id_User, String Bearer, Int32 Id_Home)
        {
            try
            {
                String URL = "https://www.portal.example:" + Core.Environment.clsEnvironment.Port + "/hope/" + Core.Environment.clsEnvironment.Version + "/homes/" + Convert.ToString(Id_Home) + "/alarms/states";

                HttpWebRequest Request = (HttpWebRequest)WebRequest.Create(URL);

                // Process-wide setting: raises the per-host connection limit to 120 for every
                // client in the process.
                System.Net.ServicePointManager.DefaultConnectionLimit = 120;

                // Replaces the process-wide certificate callback on each call; a certificate
                // passes only when there are no policy errors.
                System.Net.ServicePointManager.ServerCertificateValidationCallback =
                delegate (Object s, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
                {
                    return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                };

                Request.Method = "GET";
                Request.KeepAlive = false;
                Request.Proxy = null;
                // Timeout bounds GetResponse at 6 s, while ReadWriteTimeout bounds each body read
                // at 9 s.
                Request.Timeout = 6 * 1000;
                Request.ReadWriteTimeout = 9 * 1000;
                Request.PreAuthenticate = true;
                Request.Headers.Add("Authorization", "Bearer " + Bearer);
                
                using (WebResponse Response = Request.GetResponse())
                {
                    using (StreamReader sr = new StreamReader(Response.GetResponseStream()))
                    {
                        String Resp = sr.ReadToEnd().Trim();

                        ServerAlarmState Server = new ServerAlarmState();

                        // An empty body gives null here, so the next line throws and the catch
                        // retries.
                        Server = JsonConvert.DeserializeObject<ServerAlarmState>(Resp);

                        Remote_Data Data = Server.Remote_Data;

                        Response.Close();
                        sr.Close();

                        Server = null;
                        Request = null;

                        return Data;
                    };
                };
            }
            catch
            {
                // Every exception triggers one recursive retry per instance, including HTTP error
                // statuses, timeouts and parse errors. After the flag is set, failures return
                // null.
                if (Reafirmation == false)
                {
                    Reafirmation = true;
                    return stateDo(Id_User, Bearer, Id_Home);
                }
                else return null;
            }
        }
        //---------------------------------------
        public void Dispose()
        {
            // The class holds no disposable fields, so this only stops finalization.
            try { GC.SuppressFinalize(this); }
            catch { }
        }
        //---------------------------------------
    }
}
