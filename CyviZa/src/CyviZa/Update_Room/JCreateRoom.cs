/*
 * Builds update-room request JSON carrying the room id, name and description, and reads
 * Remote_Data from a ServerUpdateRoom reply.
 */
using System;
using Newtonsoft.Json;

namespace CyviZa.Update_Room
{
    public class JCreateRoom
    {
        public string zip(int Id_Home, int Id_User, int Id_Room, String Name, String Description)
        {
            RequestUpdateRoom RMain = new RequestUpdateRoom();

            RMain.Home_Data.Id_Home = Id_Home;

            RMain.User_Data.Id_User = Id_User;

            // Room_Data here holds the room id together with the new name and description in one
            // segment.
            RMain.Room_Data.Id_Room = Id_Room;
            RMain.Room_Data.Name = Name;
            RMain.Room_Data.Description = Description;

            return JsonConvert.SerializeObject(RMain);
        }

        public Remote_Data unzip(String JSON)
        {
            try
            {
                ServerUpdateRoom RMain = new ServerUpdateRoom();

                RMain = JsonConvert.DeserializeObject<ServerUpdateRoom>(JSON);

                // A reply that lacks Remote_Data returns the default one, with Ack true.
                return RMain.Remote_Data;
            }
            catch
            {
                return null;
            }
        }
    }
}
