/*
 * Fetches, with an authenticated GET, the buildings a user created and those the user is
 * associated with; each home nests rooms, and each room nests windows. getDo parses the reply and
 * copies its parts into Creators_Buildings, Associates_Buildings, Ack, Error and Data, then
 * returns Data. On a WebException it retries once per instance. After that retry, a connection
 * failure clears the lists in Data and sets an error there, while other failures return null.
 */
using System;

namespace CyviZa.Get_Buildings
{
    public class clsGetBuildings : IDisposable
    {
        /// <summary>
        /// Never reset after the first WebException, so later failures of this instance are not
        /// retried.
        /// </summary>
        private Boolean Reafirmation = false;
        /// <summary>
        /// Updated only after a successful parse. The connection failure path writes to Data alone,
        /// so these fields may still hold an earlier result while Data reports the error.
        /// </summary>
        public Creator_Buildings[] Creators_Buildings = null;
        public Associates_Buildings[] Associates_Buildings = null;
        public Boolean Ack = false;
        public Error Error = null;

        public Remote_Data Data = new Remote_Data();

        public Remote_Data getDo(int Id_User, String Bearer, String Device_Token = null)
        {
            try
            {
                //-------------------------------------------------------------------------
                //Ready the values for send:
                string url = "https://api.devicecloud.example:" + Core.Environment.clsEnvironment.Port + "/hope/" + Core.Environment.clsEnvironment.Version + "/users/buildings?device_token=" + Device_Token;
                
                // The device token is appended as given; a null token yields an empty device_token
                // value, because string concatenation treats null as empty.
                System.Net.HttpWebRequest request = System.Net.WebRequest.Create(url) as System.Net.HttpWebRequest;
                System.Net.ServicePointManager.DefaultConnectionLimit = 120;

                //-------------------------------------------------------------------------
                //Set to request format JSON:
                request.Method = "GET";
                request.Proxy = null;
                request.KeepAlive = false;
                // Longer limits than the other calls here: 17 s for GetResponse and 19 s for each
                // read of the body.
                request.Timeout = 17000;
                request.ReadWriteTimeout = 19000;
                request.PreAuthenticate = true; // es importante si juntas dos métodos en la misma petición http
                request.Headers.Add("Authorization", "Bearer " + Bearer);

                using (System.Net.WebResponse response = request.GetResponse())
                {
                    using (System.IO.StreamReader reader = new System.IO.StreamReader(response.GetResponseStream()))
                    {
                        String result = reader.ReadToEnd().Trim();
                        // Closing before parsing loses nothing, because ReadToEnd has already
                        // copied the whole body into result.
                        response.Close();
                        reader.Close();

                        ServerGetBuildings serverResponse = new ServerGetBuildings();
                        serverResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<ServerGetBuildings>(result);
                        // If the reply sets Remote_Data to null, this access throws, and the
                        // general catch returns null without touching the fields.
                        Creators_Buildings = serverResponse.Remote_Data.Creator_Buildings;
                        Associates_Buildings = serverResponse.Remote_Data.Associates_Buildings;
                        Ack = serverResponse.Remote_Data.Ack;
                        Error = serverResponse.Remote_Data.Error;
                        Data = serverResponse.Remote_Data;

                        serverResponse = null;
                        request = null;

                        return Data;
                    }
                }
            }
            catch (System.Net.WebException ex)
            {
                //The Reafirmation is a not charging internet
                if (!Reafirmation)
                {
                    Reafirmation = true;
                    return getDo(Id_User, Bearer, Device_Token);
                }
                else
                {
                    if (ex.Status == System.Net.WebExceptionStatus.ConnectFailure)
                    {
                        // Both lists are cleared so that a caller reusing Data does not see
                        // buildings from an earlier success next to the error.
                        Data.Creator_Buildings = null;
                        Data.Associates_Buildings = null;
                        Data.Ack = false;
                        Data.Error = new Error();
                        Data.Error.Code = Core.Errors.clsErrorCode.CONNECT_FAILURE;
                        Data.Error.Error_Message = Core.Errors.clsErrorCode.getErrorMessage(756);
                        return Data;
                    }

                    else
                        return null;
                }
            }
            catch (Exception e)
            {
                // Parse errors and other exceptions return null with no retry.
                return null;
            }
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Each array element is an object with a Home property, so the JSON is a list of {"Home":
    /// {...}} entries; Creator_Buildings has the same shape.
    /// </summary>
    public class Associates_Buildings
    {
        public Home Home = new Home();
    }

    public class Buildings
    {
        public Home Home = new Home();
    }

    public class Creator_Buildings
    {
        public Home Home = new Home();
    }

    public class Error
    {
        public Int32 Code = 0;
        public String Error_Message = null;
    }

    public class Home
    {
        public int Id_Home = 0;
        public String HomeKey = null;
        public String MasterKey = null;
        public String Name = null;
        public String Description = null;
        /// <summary>
        /// Rooms and Windows use the same wrapper shape: each element holds one Room or one Window.
        /// </summary>
        public Rooms[] Rooms = null;
        public Boolean PushSensors = false;
    }

    public class Homes
    {
        public Home[] ListHome = null;
    }

    public class Remote_Data
    {
        public Creator_Buildings[] Creator_Buildings = null;
        public Associates_Buildings[] Associates_Buildings = null;
        /// <summary>
        /// Ack defaults to true, so a reply that omits it reads as success.
        /// </summary>
        public Boolean Ack = true;
        public Error Error = null;
    }

    public class Room
    {
        public int Id_Room = 0;
        public String Name = null;
        public String Description = null;
        public Windows[] Windows = null;
        public Boolean PushSensors = false;
    }


    public class Rooms
    {
        public Room Room = new Room();
    }

    public class User_Data
    {
        public int Id_User = 0;
    }

    public class Window
    {
        public String Id_Window = null;
        public String Ip = null;
        public String Name = null;
        public String Description = null;
        public int Active = 0;
        public String Last_Connection = null;
        public String[] Services = null;
        public int Rssi = 0;
        public String Ssid = null;
        public String Firmware = null;
        public Boolean PushSensors = false;
    }



    public class Windows
    {
        public Window Window = new Window();
    }


    public class RequestGetBuildings
    {
        public User_Data User_Data = new User_Data();
    }
    public class ServerGetBuildings
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }
}
