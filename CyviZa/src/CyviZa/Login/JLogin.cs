/*
 * Maps login messages to and from JSON. zip places the user and password under User_Data, and
 * unzip extracts only the user id from a reply.
 */
using System;
using Newtonsoft.Json;

namespace CyviZa.Login
{
    //----------------------------------------------------------
    public class JLogin
    {
        //---------------------------------------
        public string zip(string User, string Pass)
        {
            RequestLogin Req = new RequestLogin();
            //-----------------------------------
            Req.User_Data.User = User;
            // The password is serialized as given, as plain text inside the JSON.
            Req.User_Data.Pass = Pass;
            //-----------------------------------
            return JsonConvert.SerializeObject(Req);
            //-----------------------------------
        }
        //---------------------------------------
        public Int32 unzip(String JSON)
        {
            // A reply without Remote_Data or Id_User gives 0. Malformed or null input caught below
            // also gives 0, so 0 means no user in either case.
            try
            {
                ServerLogin Srv = new ServerLogin();
                //-----------------------------------
                Srv = JsonConvert.DeserializeObject<ServerLogin>(JSON);
                //-----------------------------------
                return Srv.Remote_Data.Id_User;
            }
            catch { return 0; }
        }
        //---------------------------------------
    }
}
