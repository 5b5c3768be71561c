/*
 * Completes a registration by POSTing an empty body to the registration endpoint, with the token
 * and password escaped into the query string. It returns the deserialized Remote_Data and also
 * keeps it in the public Data field. No Authorization header is sent. A WebException is retried
 * once. If the retried call cannot connect, Data is returned with a connect-failure error; other
 * failures give null.
 */
using System;
using System.IO;
using System.Net;
using Newtonsoft.Json;

namespace CyviZa.Register
{
    public class clsUserRegister : IDisposable
    {
        //---------------------------------------
        private Boolean Reafirmation = false;
        //---------------------------------------
        public Remote_Data Data = new Remote_Data();
        //---------------------------------------
        //---------------------------------------
        public Remote_Data registerDo(String Token, String Pass)
        {
            try
            {
                // Null values become empty; others are percent-escaped, so Pass a b&c is sent as
                // a%20b%26c.
                String URL = String.Format("https://www.portal.example:" + Core.Environment.clsEnvironment.Port + "/hope/" + Core.Environment.clsEnvironment.Version + "/registration?token={0}&pass={1}", Uri.EscapeDataString(Token ?? ""), Uri.EscapeDataString(Pass ?? ""));

                HttpWebRequest Request = (HttpWebRequest)WebRequest.Create(URL);

                // Process-wide: sets the per-host connection limit to 20 for every client in the
                // process.
                System.Net.ServicePointManager.DefaultConnectionLimit = 20;

                System.Net.ServicePointManager.ServerCertificateValidationCallback =
                delegate (Object s, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
                {
                    return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                };

                Request.Method = "POST";
                Request.Proxy = null;
                Request.KeepAlive = false;
                Request.Timeout = 6 * 1000;
                Request.ReadWriteTimeout = 9 * 1000;
                // Declares an empty body, since the request stream is never written.
                Request.ContentLength = 0;

                using (WebResponse Response = Request.GetResponse())
                {
                    using (StreamReader sReader = new StreamReader(Response.GetResponseStream()))
                    {
                        String Resp = sReader.ReadToEnd().Trim();

                        ServerRegister Server = new ServerRegister();

                        Server = JsonConvert.DeserializeObject<ServerRegister>(Resp);

                        // A reply lacking Remote_Data sets Data to null and returns null.
                        Data = Server.Remote_Data;

                        Response.Close();
                        sReader.Close();

                        Server = null;
                        Request = null;

                        return Data;
                    };
                };
            }
            catch (System.Net.WebException ex)
            {
                // Only a WebException is retried, once; HTTP error statuses and timeouts are
                // included. A parse failure goes to the last catch and returns null.
                if (Reafirmation == false)
                {
                    Reafirmation = true;
                    return registerDo(Token, Pass);
                }

                // On the retried call, a failed connection returns the object in Data marked with
                // Ack false and the connect-failure code and message.
                if (ex.Status == WebExceptionStatus.ConnectFailure)
                {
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
