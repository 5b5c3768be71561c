/*
 * Builds the JSON body asking for a window's services, with the home id under Home_Data and the
 * window id under Window_Data, and parses a reply into ServerGetServices, returning null if
 * parsing throws.
 */
using System;
using Newtonsoft.Json;

namespace CyviZa.Get_Services
{
    public class JGetServices
    {
        public string zip(int Id_Home, string Id_Window)
        {
            RequestGetServices s = new RequestGetServices();
            s.Home_Data.Id_Home = Id_Home;
            s.Window_Data.Id_Window = Id_Window;
            return JsonConvert.SerializeObject(s);
        }

        public ServerGetServices unzip(String JSON)
        {
            try
            {
                ServerGetServices s = new ServerGetServices();
                return JsonConvert.DeserializeObject<ServerGetServices>(JSON);
            }
            catch
            {
                return null;
            }
        }
    }
}
