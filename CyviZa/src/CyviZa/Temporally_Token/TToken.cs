/*
 * Requests a temporary token for a user name with an empty POST to the portal's token endpoint. It
 * copies Token, Ack and Error from the reply into public fields and returns the whole ServerTToken
 * wrapper. Port and API version come from clsEnvironment. There is no retry. Any failure returns
 * null without touching the fields, so they keep the previous call's values.
 */
using System;
using System.IO;
using System.Net;
using Newtonsoft.Json;

namespace CyviZa.Temporally_Token
{
    public class TToken
    {
        //---------------------------------------
        public String Token = null;
        public Boolean Ack = false;
        public Error Error = null;
        //---------------------------------------
        public ServerTToken getToken(String User)
        {
            try
            {
                // A null User is sent as an empty value; other names are percent-escaped, so a b
                // becomes a%20b.
                String URL = "https://www.portal.example:" + Core.Environment.clsEnvironment.Port + "/hope/" + Core.Environment.clsEnvironment.Version + "/token?user=" + Uri.EscapeDataString(User ?? "");
               
                // Both process-wide settings are applied before the request is created, and they
                // stay in force for every later request in the process.
                System.Net.ServicePointManager.DefaultConnectionLimit = 120;

                // The certificate callback accepts only certificates with no policy errors.
                System.Net.ServicePointManager.ServerCertificateValidationCallback =
                delegate (Object s, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
                {
                    return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                };

                HttpWebRequest Request = (HttpWebRequest)WebRequest.Create(URL);
                Request.KeepAlive = false;
                Request.Proxy = null;
                Request.Method = "POST";
                // Timeout bounds GetResponse at 5 s, while ReadWriteTimeout bounds each body read
                // at 9 s.
                Request.Timeout = 5 * 1000;
                Request.ReadWriteTimeout = 9 * 1000;
                // Declares an empty POST body, since nothing is written to the request stream.
                Request.ContentLength = 0;

                using (WebResponse Response = Request.GetResponse())
                {
                    using (StreamReader sReader = new StreamReader(Response.GetResponseStream()))
                    {
                        String Resp = sReader.ReadToEnd().Trim();

                        // The response and reader are closed as soon as the body is read, before
                        // parsing; the using blocks then dispose them again.
                        Response.Close();
                        sReader.Close();

                        ServerTToken Server = new ServerTToken();

                        // A reply without Remote_Data leaves it null, so the next line throws and
                        // the method returns null.
                        Server = JsonConvert.DeserializeObject<ServerTToken>(Resp);

                        Token = Server.Remote_Data.Token;
                        Ack = Server.Remote_Data.Ack;
                        Error = Server.Remote_Data.Error;

                        // Returns the wrapper, not Remote_Data, so callers reach the token through
                        // Remote_Data or through the copied fields.
                        return Server;
                    };
                };
            }
            catch { return null; }
        }
        //---------------------------------------
    }
}
