/*
 * Signs a user in by sending a GET to the authentication endpoint with a Basic header that clsAuth
 * builds from the user and password. It returns the deserialized Remote_Data and keeps it in the
 * public Data field. Port and API version come from clsEnvironment. A WebException is retried
 * once. If the retried call cannot connect, Data is returned as a failure carrying a
 * connect-failure error; other failures give null.
 */
using System;
using System.IO;
using System.Net;
using CyviZa.Auth;
using Newtonsoft.Json;

namespace CyviZa.Login
{
    public class clsLogin : IDisposable
    {
        //---------------------------------------
        private Boolean Reafirmation = false;
        //---------------------------------------
        public Remote_Data Data = new Remote_Data();
        //---------------------------------------
        public Remote_Data loginDo(String User, String Pass)
        {
            try
            {
                clsAuth Auth = new clsAuth();

                // Base64 of User:Pass; for example, User a with Pass b yields YTpi, sent as Basic
                // YTpi.
                String Close = Auth.basicDo(User, Pass);

                String URL = "https://www.portal.example:" + Core.Environment.clsEnvironment.Port + "/hope/" + Core.Environment.clsEnvironment.Version + "/authentication";

                HttpWebRequest Request = (HttpWebRequest)WebRequest.Create(URL);

                // Process-wide: sets the per-host connection limit to 120 for every client.
                System.Net.ServicePointManager.DefaultConnectionLimit = 120;

                // Replaces the shared certificate callback; it accepts only certificates with no
                // policy errors.
                System.Net.ServicePointManager.ServerCertificateValidationCallback =
                delegate (Object s, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
                {
                    return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                };

                Request.Method = "GET";
                Request.KeepAlive = false;
                Request.Proxy = null;
                Request.Timeout = 6*1000;
                Request.ReadWriteTimeout = 9 * 1000;
                Request.PreAuthenticate = true;
                Request.Headers.Add("Authorization", "Basic " + Close);

                using (WebResponse Response = Request.GetResponse())
                {
                    using (StreamReader sr = new StreamReader(Response.GetResponseStream()))
                    {
                        String Resp = sr.ReadToEnd().Trim();

                        ServerLogin Server = new ServerLogin();

                        // An empty body deserializes to null, so the next line throws a
                        // NullReferenceException. That exception skips the retry and returns null
                        // from the last catch.
                        Server = JsonConvert.DeserializeObject<ServerLogin>(Resp);

                        Data = Server.Remote_Data;

                        Response.Close();
                        sr.Close();

                        Server = null;
                        Request = null;

                        return Data;
                    };
                };
            }
            catch (System.Net.WebException ex)
            {
                // HTTP error statuses, such as a rejected login, also arrive as WebException, so
                // they are retried once before yielding null.
                if (Reafirmation==false)
                {
                    Reafirmation = true;
                    return loginDo(User, Pass);    
                }

                if (ex.Status == WebExceptionStatus.ConnectFailure)
                {
                    // Clears the id, Pin and Puk on the object Data holds, so values from an
                    // earlier success do not come back with the error; Expires_in is left as it
                    // is.
                    Data.Id_User = 0;
                    Data.Pin = null;
                    Data.Puk = null;
                    Data.Ack = false;
                    Data.Error = new Error();
                    Data.Error.Code = Core.Errors.clsErrorCode.CONNECT_FAILURE;
                    Data.Error.Error_Message = Core.Errors.clsErrorCode.getErrorMessage(756);
                    return Data;
                }

                return null;
            }
            catch { return null; }
        }
        //---------------------------------------
        public void Dispose()
        {
            // Only suppresses finalization; the class owns no resources to release.
            try { GC.SuppressFinalize(this); }
            catch { }
        }
        //---------------------------------------
    }
}
