/*
 * Converts the ifjj call's data to and from JSON: zip nests the home id and window id under
 * Home_Data and Window_Data, and unzip returns the reply's Remote_Data.
 */
using Newtonsoft.Json;

namespace CyviZa.Ifjj
{
    public class RequestIfjj
    {
        public Home_Data Home_Data = new Home_Data();

        public Window_Data Window_Data = new Window_Data();
    }

    public class ServerIfjj
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }

    public class JIfjj
    {
        public string zip(int Id_Home,  string Id_Window)
        {
            RequestIfjj json = new RequestIfjj();
            json.Home_Data.Id_Home = Id_Home;
            json.Window_Data.Id_Window = Id_Window;
            return JsonConvert.SerializeObject(json);
        }

        public Remote_Data unzip(string JSON)
        {
            try
            {
                ServerIfjj json = new ServerIfjj();
                // A body of literal null deserializes to null, so the next line throws and the
                // catch yields null.
                json = JsonConvert.DeserializeObject<ServerIfjj>(JSON);
                return json.Remote_Data;
            }
            catch
            {
                return null;
            }
        }
    }
}
