/*
 * Converts a window update to and from JSON: JCreateWindow.zip fills a request with the user id,
 * the home id, and the window's id, name and description, and unzip returns the Remote_Data of a
 * reply.
 */
using Newtonsoft.Json;

namespace CyviZa.Update_Window
{
    public class RequestUpdateWindow
    {
        public User_Data User_Data = new User_Data();
        public Home_Data Home_Data = new Home_Data();
        public Window_Data Window_Data = new Window_Data();
    }

    public class ServerUpdateWindow
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }

    public class JCreateWindow
    {
        public string zip(int Id_Home, int Id_User, string Id_Window, string Name, string Description)
        {
            RequestUpdateWindow json = new RequestUpdateWindow();
            json.Home_Data.Id_Home = Id_Home;
            json.User_Data.Id_User = Id_User;
            json.Window_Data.Id_Window = Id_Window;
            json.Window_Data.Name = Name;
            json.Window_Data.Description = Description;
            return JsonConvert.SerializeObject(json);            
        }

        /// <summary>
        /// Returns null both for unparseable text and for a reply of literal null; a reply without
        /// a Remote_Data key keeps the initializer's object, whose Ack is true.
        /// </summary>
        public Remote_Data unzip(string JSON)
        {
            try
            {
                ServerUpdateWindow json = new ServerUpdateWindow();
                json = JsonConvert.DeserializeObject<ServerUpdateWindow>(JSON);
                return json.Remote_Data;
            }
            catch
            {
                return null;
            }
        }
    }
}
