/*
 * Serializes delete-room ids into a RequestDeleteRoom and extracts Remote_Data from a
 * ServerDeleteRoom reply.
 */
using System;
using Newtonsoft.Json;

namespace CyviZa.Delete_Room
{
    public class JDeleteRoom
    {


        public string zip(int Id_User, int Id_Home, int Id_Room)
            {
                RequestDeleteRoom RMain = new RequestDeleteRoom();

                RMain.User_Data.Id_User = Id_User;

                RMain.Home_Data.Id_Home = Id_Home;

                RMain.Room_Data.Id_Room = Id_Room;

                // For ids 5, 2 and 9 this gives
                // {"User_Data":{"Id_User":5},"Home_Data":{"Id_Home":2},"Room_Data":{"Id_Room":9}},
                // with keys in field declaration order.
                return JsonConvert.SerializeObject(RMain);
            }

            public Remote_Data unzip(String JSON)
            {
                try
                {
                    ServerDeleteRoom RMain = new ServerDeleteRoom();

                    RMain = JsonConvert.DeserializeObject<ServerDeleteRoom>(JSON);

                    return RMain.Remote_Data;
                }
                catch
                {
                    // Any parse error ends here, and so does a literal null body, which makes the
                    // Remote_Data read throw.
                    return null;
                }
            }
        }
}
