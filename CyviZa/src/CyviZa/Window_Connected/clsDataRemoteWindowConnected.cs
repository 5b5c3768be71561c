/*
 * Converts the window-connection call's data to and from JSON: zip puts the home id and window id
 * under Home_Data and Window_Data, and unzip returns the reply's Remote_Data with its Window_Data
 * connection array.
 */
using Newtonsoft.Json;

namespace CyviZa.Window_Connected
{
    public class RequestWindowConnected
    {
        public Home_Data Home_Data = new Home_Data();

        public Window_Data Window_Data = new Window_Data();
    }
    public class ServerWindowConnected
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }

    public class JWindowConnected
    {
        public string zip(int Id_Home, string Id_Window)
        {
            RequestWindowConnected json = new RequestWindowConnected();
            json.Home_Data.Id_Home = Id_Home;
            json.Window_Data.Id_Window = Id_Window;
            return JsonConvert.SerializeObject(json);
        }

        public Remote_Data unzip(string JSON)
        {
            try
            {
                ServerWindowConnected json = new ServerWindowConnected();
                json = JsonConvert.DeserializeObject<ServerWindowConnected>(JSON);
                // If the parse returned null for a body of literal null, this line throws and the
                // catch gives null.
                return json.Remote_Data;
            }
            catch
            {
                return null;
            }
        }
    }
}
