/*
 * Builds the create-room request JSON and reads the reply; the two methods share no state.
 */
using System;
using Newtonsoft.Json;

namespace CyviZa.Create_Room
{
    public class JCreateRoom
    {
        public string zip(int Id_Home, int Id_User, String Name, String Description)
        {
            RequestCreateRoom RMain = new RequestCreateRoom();

            RMain.Home_Data.Id_Home = Id_Home;

            RMain.User_Data.Id_User = Id_User;

            // A null name or description is serialized as JSON null.
            RMain.Room_Data.Name = Name;
            RMain.Room_Data.Description = Description;

            return JsonConvert.SerializeObject(RMain);
        }

        /// <summary>
        /// A reply without Remote_Data yields the default one, with Ack false and Id_Room 0, and
        /// malformed JSON yields null.
        /// </summary>
        public Remote_Data unzip(String JSON)
        {
            try
            {
                ServerCreateRoom RMain = new ServerCreateRoom();

                RMain = JsonConvert.DeserializeObject<ServerCreateRoom>(JSON);

                return RMain.Remote_Data;
            }
            catch
            {
                return null;
            }
        }
    }
}
