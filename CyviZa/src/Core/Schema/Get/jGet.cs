/*
 * Builds the JSON request for a user id and parses the server's reply into ServerResp, using
 * Newtonsoft.Json.
 */
namespace Core.Schema.Get
{
    using Newtonsoft.Json;
    using CyviZa.Get_Buildings;
    using Home_Data = CyviZa.Get_Buildings.Home;

    class ServerRequest 
    {
        public User_Data User_Data = new User_Data();
    }

    public class ServerResp
    {
        public Home_Data Home_Data = new Home_Data();
    }

    public class JGet
    {
        public Remote_Data DevData;
        public string zip(int Id_User)
        {
            try
            {
                ServerRequest user = new ServerRequest();
                user.User_Data.Id_User = Id_User;
                // Produces a User_Data object carrying only Id_User; returns null if serialization
                // throws.
                return JsonConvert.SerializeObject(user);
            }
            catch
            {
                return null;
            }
        }
        public ServerResp unzip(string[] DataClient)
        {
            try
            {
                // Only the first string is parsed; a null or empty array, or invalid JSON, makes
                // it return null.
                return JsonConvert.DeserializeObject<ServerResp>(DataClient[0]);
            }catch
            {
                return null;
            }
        }
    }
}
