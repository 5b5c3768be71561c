/*
 * Requests a recovery token for a user name with an empty POST to a fixed recovery host. It copies
 * Token, Ack and Error from the reply into public fields, then returns the reply's Remote_Data. It
 * leaves the certificate callback, proxy and connection limit untouched, and it does not retry.
 */
using System;
using System.IO;
using System.Net;
using Newtonsoft.Json;

namespace CyviZa.Recovery_Token
{
    public class TToken
    {
        //---------------------------------------
        public String Token = null;
        public Boolean Ack = false;
        public Error Error = null;
        //---------------------------------------
        public Remote_Data getToken(String User)
        {
            try
            {
                // A null User is sent as an empty value; other names are percent-escaped, so a b
                // becomes a%20b.
                String URL = "https://www.recovery.example:22222/hope/v1/recovery_token?user=" + Uri.EscapeDataString(User ?? "");

                HttpWebRequest Request = (HttpWebRequest)WebRequest.Create(URL);
                Request.Method = "POST";
                Request.Timeout = 5 * 1000;
                Request.ReadWriteTimeout = 9 * 1000;
                // Declares an empty POST body, since nothing is written to the request stream.
                Request.ContentLength = 0;

                WebResponse Response = Request.GetResponse();

                StreamReader sReader = new StreamReader(Response.GetResponseStream());

                String Resp = sReader.ReadToEnd().Trim();

                Response.Close();
                sReader.Close();

                ServerRToken Server = new ServerRToken();

                // A reply without Remote_Data leaves it null, so the next line throws and the
                // catch records the failure.
                Server = JsonConvert.DeserializeObject<ServerRToken>(Resp);

                Token = Server.Remote_Data.Token;
                Ack = Server.Remote_Data.Ack;
                Error = Server.Remote_Data.Error;

                return Server.Remote_Data;
            }
            catch (Exception ex)
            {
                // On failure, Token keeps its previous value, Ack becomes false, and code 777 is
                // stored with the exception message. An Error object from an earlier reply is
                // edited in place rather than replaced.
                Ack = false;
                if (Error == null) Error = new Error();
                Error.Code = 777;
                Error.Error_Message = ex.Message;
                return null;
            }
        }
        //---------------------------------------
    }
}
