/*
 * Builds the JSON body asking for a user's buildings and reduces a reply to its Ack flag. A false
 * result means either a negative reply or a parse failure, and the two cannot be told apart.
 */
using System;
using Newtonsoft.Json;

namespace CyviZa.Get_Buildings
{
    public class JGetBuildings
    {
        public String zip(int Id_User)
        {
            RequestGetBuildings s = new RequestGetBuildings();
            s.User_Data.Id_User = Id_User;
            return JsonConvert.SerializeObject(s);
        }

        public Boolean unzip(String JSON)
        {
            try
            {
                ServerGetBuildings s = new ServerGetBuildings();
                s = JsonConvert.DeserializeObject<ServerGetBuildings>(JSON);
                return s.Remote_Data.Ack;
            }
            catch
            {
                return false;
            }
        }
    }
}
