/*
 * Converts the last-update call's data to and from JSON: zip sends the home id and window id
 * nested under Home_Data and Window_Data, and unzip returns the reply's Remote_Data.
 */
using Newtonsoft.Json;

namespace CyviZa.Last_Update
{
    public class RequestLastUpdate
    {
        public Home_Data Home_Data = new Home_Data();

        public Window_Data Window_Data = new Window_Data();
    }

    public class ServerLastUpdate
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }

    public class JLastUpdate
    {
        public string zip(int Id_Home, string Id_Window)
        {
            RequestLastUpdate json = new RequestLastUpdate();
            json.Home_Data.Id_Home = Id_Home;
            json.Window_Data.Id_Window = Id_Window;
            return JsonConvert.SerializeObject(json);
        }

        public Remote_Data unzip(string JSON)
        {
            try
            {
                ServerLastUpdate json = new ServerLastUpdate();
                // Malformed text throws inside DeserializeObject, and a literal null reply throws
                // on the next line; both reach the catch and return null.
                json = JsonConvert.DeserializeObject<ServerLastUpdate>(JSON);
                return json.Remote_Data;
            }
            catch
            {
                return null;
            }
        }
    }
}
