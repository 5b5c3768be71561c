/*
 * Builds the JSON body for setting a window's services and parses the reply into
 * ServerSetServices, returning null if parsing throws. The array goes straight into Services_Data,
 * so ["a","b"] serializes as "Services_Data":["a","b"], and a null array as "Services_Data":null.
 */
using System;
using Newtonsoft.Json;

namespace CyviZa.Set_Services
{
    public class JSetServices
    {
        public String zip(int Id_User, int Id_Home, String Id_Window, String[] Services)
        {
            RequestSetServices s = new RequestSetServices();
            s.User_Data.Id_User = Id_User;
            s.Home_Data.Id_Home = Id_Home;
            s.Window_Data.Id_Window = Id_Window;
            s.Services_Data = Services;
            return JsonConvert.SerializeObject(s);
        }

        public ServerSetServices unzip(String JSON)
        {
            try
            {
                ServerSetServices s = new ServerSetServices();
                return JsonConvert.DeserializeObject<ServerSetServices>(JSON);
            }
            catch
            {
                return null;
            }
        }
    }
}
