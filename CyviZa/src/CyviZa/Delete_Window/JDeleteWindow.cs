/*
 * Builds the JSON body for deleting a window, nesting the user, home and window ids under
 * User_Data, Home_Data and Window_Data. unzip reads a reply back to its Remote_Data and returns
 * null whenever parsing or that access throws.
 */
using System;
using Newtonsoft.Json;

namespace CyviZa.Delete_Window
{
    public class JDeleteWindow
    {
        public String zip(int Id_User, int Id_Home, String Id_Window)
        {
            RequestDeleteWindow s = new RequestDeleteWindow();
            s.User_Data.Id_User = Id_User;
            s.Home_Data.Id_Home = Id_Home;
            s.Window_Data.Id_Window = Id_Window;
            return JsonConvert.SerializeObject(s);
        }

        public Remote_Data unzip(String JSON)
        {
            try
            {
                ServerDeleteWindow s = new ServerDeleteWindow();
                s = JsonConvert.DeserializeObject<ServerDeleteWindow>(JSON);
                return s.Remote_Data;
            }
            catch
            {
                return null;
            }
        }
    }
}
