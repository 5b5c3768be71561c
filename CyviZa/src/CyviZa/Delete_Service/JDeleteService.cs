/*
 * Packs a service-deletion request for one window, with its list of services, into JSON and reads
 * Remote_Data back from the server reply.
 */
using System;
using Newtonsoft.Json;

namespace CyviZa.Delete_Service
{
    public class JDeleteService
    {
        public string zip(int Id_User, int Id_Home, string Id_Window, string[] Services)
        {
            RequestDeleteService RMain = new RequestDeleteService();

            RMain.User_Data.Id_User = Id_User;

            RMain.Home_Data.Id_Home = Id_Home;

            RMain.Window_Data.Id_Window = Id_Window;

            // The array is stored as given, so a null array serializes as null and an empty one as
            // [].
            RMain.Services_Data = Services;

            return JsonConvert.SerializeObject(RMain);
        }

        public Remote_Data unzip(String JSON)
        {
            try
            {
                ServerDeleteService RMain = new ServerDeleteService();

                RMain = JsonConvert.DeserializeObject<ServerDeleteService>(JSON);

                return RMain.Remote_Data;
            }
            catch
            {
                return null;
            }
        }
    }
}
