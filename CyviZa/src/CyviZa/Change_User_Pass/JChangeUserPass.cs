/*
 * Converts between the password-change JSON messages and their objects: zip nests the user name
 * and password under User_Data and serializes the result, and unzip parses a server reply,
 * returning null if parsing throws.
 */
using System;
using Newtonsoft.Json;

namespace CyviZa.Change_User_Pass
{
    public class JChangeUserPass
    {
        public String zip(String User, String Pass)
        {
            RequestChangeUserPass s = new RequestChangeUserPass();
            s.User_Data.User = User;
            s.User_Data.Pass = Pass;
            return JsonConvert.SerializeObject(s);
        }

        public ServerChangeUserPass unzip(String JSON)
        {
            try
            {
                ServerChangeUserPass s = new ServerChangeUserPass();
                s = JsonConvert.DeserializeObject<ServerChangeUserPass>(JSON);
                return s;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }
}
