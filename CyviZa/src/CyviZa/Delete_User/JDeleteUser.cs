/*
 * Builds the JSON body for deleting a user, with the id nested under User_Data, and reads a reply
 * back to its Remote_Data; unzip returns null whenever parsing or that access throws.
 */
using System;
using Newtonsoft.Json;

namespace CyviZa.Delete_User
{
    public class JDeleteUser
    {
        public String zip(int Id_User)
        {
            RequestDeleteUser s = new RequestDeleteUser();
            s.User_Data.Id_User = Id_User;
            return JsonConvert.SerializeObject(s);
        }

        public Remote_Data unzip(String JSON)
        {
            try
            {
                ServerDeleteUser s = new ServerDeleteUser();
                s = JsonConvert.DeserializeObject<ServerDeleteUser>(JSON);
                return s.Remote_Data;
            }
            catch
            {
                return null;
            }
        }
    }
}
