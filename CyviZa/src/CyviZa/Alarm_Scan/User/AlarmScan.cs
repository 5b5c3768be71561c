using System;
using System.IO;
using System.Net;
using Newtonsoft.Json;

namespace CyviZa.Alarm_Scan.User
{
    //----------------------------------------------------------
    public static class AlarmScan
    {
        //---------------------------------------
        private static Boolean Reafirmation = false;
        //---------------------------------------
        public static Alerts[] Alerts = null;
        //---------------------------------------
        private static Object Lock = new Object();
        //---------------------------------------
        private static WebResponse resp = null;
        private static StreamReader sr = null; 
        private static ServerAlarmScan Server = new ServerAlarmScan();
        private static String Response = null;
        private static HttpWebRequest req = null;
        //---------------------------------------
        public static Remote_Data scanDo(Int32 Id_User, String Bearer, Int32 Id_Home)
        {
            try
            {
                lock (Lock)
                {
                    String URL = "https://www.portal.example:" + Core.Environment.clsEnvironment.Port + "/hope/" + Core.Environment.clsEnvironment.Version + "/homes/" + Convert.ToString(Id_Home) + "/alarms/alerts";

                    Alerts = null;

                    req = (HttpWebRequest)WebRequest.Create(URL);

                    System.Net.ServicePointManager.DefaultConnectionLimit = 120;

                    System.Net.ServicePointManager.ServerCertificateValidationCallback =
                    delegate (Object s, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
                    {
                        return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                    };

                    req.Method = "GET";
                    req.KeepAlive = false;
                    req.Proxy = null;
                    req.Timeout = 6000;
                    req.ReadWriteTimeout = 9 * 1000;
                    req.PreAuthenticate = true;
                    req.Headers.Add("Authorization", "Bearer " + Bearer);

                    using (resp = req.GetResponse())
                    {
                        using (sr = new StreamReader(resp.GetResponseStream()))
                        {
                            Response = sr.ReadToEnd().Trim();

                            Server = JsonConvert.DeserializeObject<ServerAlarmScan>(Response);

                            Remote_Data Data = Server.Remote_Data;

                            Alerts = Data.Alerts;

                            resp.Close();

                            sr.Close();

                            Server = null;

                            req = null;

                            return Data;
                        }
                    }
                }
            }
            catch
            {
                if (Reafirmation == false)
                {
                    Reafirmation = true;
                    return scanDo(Id_User, Bearer, Id_Home);
                }
                else return null;
            }
        }
        //---------------------------------------
    }
}
//===============================================
