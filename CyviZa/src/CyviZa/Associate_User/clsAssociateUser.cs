/*
 * Redeems an invitation for a user by POSTing an empty body to the associates endpoint, with the
 * invitation in the query string and a bearer token. It returns the deserialized Remote_Data and
 * also keeps it in the public Data field. Only a WebException leads to one retry. If the retried
 * call still cannot connect, the method returns Data filled with a connect-failure error instead
 * of null. Dispose only suppresses finalization.
 */
using System;
using System.IO;
using System.Net;
using Newtonsoft.Json;

namespace CyviZa.Associate_User
{
    public class clsAssociateUser : IDisposable
    {
        //---------------------------------------
        private Boolean Reafirmation = false;
        //---------------------------------------
        public Remote_Data Data = new Remote_Data();
        //---------------------------------------
        //---------------------------------------
        public Remote_Data associateDo(Int32 Id_User, String Bearer, String Invitation)
        {
            try
            {
                String URL = String.Format("https://www.portal.example:" + Core.Environment.clsEnvironment.Port + "/hope/" + Core.Environment.clsEnvironment.Version + "/users/associates?invitation={0}", Invitation);

                HttpWebRequest Request = (HttpWebRequest)WebRequest.Create(URL);

                // Process-wide: sets the per-host connection limit to 20 for every client in the
                // process, so whichever client ran last decides the limit.
                System.Net.ServicePointManager.DefaultConnectionLimit = 20;

                // Replaces the shared certificate callback; a certificate is accepted only with no
                // policy errors.
                System.Net.ServicePointManager.ServerCertificateValidationCallback =
                delegate (Object s, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
                {
                    return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                };

                Request.Method = "POST";
                Request.Timeout = 6*1000;
                Request.KeepAlive = false;
                Request.Proxy = null;
                Request.ReadWriteTimeout = 9*1000;
                // Declares an empty body, since the request stream is never written.
                Request.ContentLength = 0;
                Request.PreAuthenticate = true;
                Request.Headers.Add("Authorization", "Bearer " + Bearer);

                using (WebResponse Response = Request.GetResponse())
                {
                    using (StreamReader sr = new StreamReader(Response.GetResponseStream()))
                    {
                        String Resp = sr.ReadToEnd().Trim();

                        ServerAssociateUser Srv = new ServerAssociateUser();

                        Srv = JsonConvert.DeserializeObject<ServerAssociateUser>(Resp);

                        // Kept in the public Data field as well as returned, so the
                        // connect-failure path later writes into this object.
                        Data = Srv.Remote_Data;

                        Response.Close();

                        sr.Close();

                        Srv = null;
                        Request = null;

                        return Data;
                    };
                };
            }
            catch (System.Net.WebException ex)
            {
                // Only a WebException is retried: HTTP error statuses, timeouts and connection
                // failures come here. Parse errors fall to the last catch and return null at once.
                if (Reafirmation == false)
                {
                    Reafirmation = true;
                    return associateDo(Id_User, Bearer, Invitation);
                }

                // Reached only when the retried call fails. A connection that could not be opened
                // yields an error object, and any other network status yields null.
                if (ex.Status==WebExceptionStatus.ConnectFailure)
                {
                    // Writes into whatever object Data holds, either the default instance or one
                    // an earlier success returned, and returns it.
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
        public void Dispose() { GC.SuppressFinalize(this); }
    }
}
