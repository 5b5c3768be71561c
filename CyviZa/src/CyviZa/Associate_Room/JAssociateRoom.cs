/*
 * Converts associate-room parameters to and from JSON: zip nests the ids into a
 * RequestAssociateRoom and serializes it, and unzip pulls the Remote_Data segment out of a
 * ServerAssociateRoom reply.
 */
using System;
using Newtonsoft.Json;

namespace CyviZa.Associate_Room
{
    public class JAssociateRoom
    {
        public string zip(int Id_User, int Id_Home, int Id_Room, String Id_Window)
        {
            RequestAssociateRoom RMain = new RequestAssociateRoom();

            RMain.Home_Data.Id_Home = Id_Home;

            RMain.User_Data.Id_User = Id_User;

            RMain.Home_Data.Id_Home = Id_Home;

            RMain.Room_Data.Id_Room = Id_Room;

            RMain.Window_Data.Id_Window = Id_Window;

            return JsonConvert.SerializeObject(RMain);
        }

        /// <summary>
        /// A reply without a Remote_Data key yields the default instance with Ack true, and
        /// malformed JSON gives null.
        /// </summary>
        public Remote_Data unzip(String JSON)
        {
            try
            {
                ServerAssociateRoom RMain = new ServerAssociateRoom();

                RMain = JsonConvert.DeserializeObject<ServerAssociateRoom>(JSON);

                return RMain.Remote_Data;
            }
            catch
            {
                return null;
            }
        }
    }
}
