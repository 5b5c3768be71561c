/*
 * Sends one authenticated DELETE that names a home, room and window in its path and the services
 * in its query, then reads the JSON reply. deleteDo builds the URL, sets the method, timeouts and
 * bearer header, parses the reply's Remote_Data into the shared Data field and returns it. A
 * network exception starts one recursive repeat, guarded by the Reafirmation flag. After that
 * repeat, a refused connection fills Data with an error and every other failure returns null.
 */
using System;

namespace CyviZa.Delete_Service
{
    /// <summary>
    /// Removes services from a window with a DELETE whose query names them.
    /// </summary>
    public class clsDeleteService : IDisposable
    {
        /// <summary>
        /// Set before the recursive retry and never cleared, so later calls on the same instance
        /// get no retry.
        /// </summary>
        private Boolean Reafirmation = false;
        /// <summary>
        /// Holds the last reply. The connection-failure path writes into this same object, so a
        /// reply stored earlier is overwritten.
        /// </summary>
        public Remote_Data Data = new Remote_Data();

        /// <summary>
        /// Id_Window and Services go into the URL as given, with no escaping, so the caller must
        /// format them. Id_Home and Id_Room are written as decimals, so 3 and 12 give
        /// "/homes/3/rooms/12".
        /// </summary>
        public Remote_Data deleteDo(int Id_User, string Bearer, int Id_Home, int Id_Room, String Id_Window, String Services)
        {
            try
            {
                //-------------------------------------------------------------------------
                //Ready the values for send:
                string url = "https://api.devicecloud.example:" + Core.Environment.clsEnvironment.Port + "/hope/" + Core.Environment.clsEnvironment.Version +
                    "/homes/" + System.Convert.ToString(Id_Home) + "/rooms/" + System.Convert.ToString(Id_Room) + "/windows/" + Id_Window + "/services/deletions?services=" + Services;

                System.Net.HttpWebRequest request = System.Net.WebRequest.Create(url) as System.Net.HttpWebRequest;
                // This process-wide setting is rewritten on every call, so it also applies to all
                // other requests in the program.
                System.Net.ServicePointManager.DefaultConnectionLimit = 120;

                //-------------------------------------------------------------------------
                //Set to request format JSON:
                request.Method = "DELETE";
                request.Proxy = null;
                request.KeepAlive = false;
                // Timeout (6000 ms) bounds getting the response and ReadWriteTimeout (9000 ms)
                // bounds reading the body. Either one expiring raises a WebException, which leads
                // to the retry.
                request.Timeout = 6000;
                request.ReadWriteTimeout = 9000;
                // No body, so the length is zero.
                request.ContentLength = 0;
                request.PreAuthenticate = true; // es importante si juntas dos métodos en la misma petición http
                request.Headers.Add("Authorization", "Bearer " + Bearer);


                using (System.Net.WebResponse response = request.GetResponse())
                {
                    using (System.IO.StreamReader reader = new System.IO.StreamReader(response.GetResponseStream()))
                    {
                        String result = reader.ReadToEnd().Trim();
                        ServerDeleteService serverResponse = new ServerDeleteService();
                        // A null parse throws next and becomes a null return.
                        serverResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<ServerDeleteService>(result);
                        // Data now points at the parsed object, not the one made at construction.
                        // A reply whose Remote_Data is null makes this method return null without
                        // throwing.
                        Data = serverResponse.Remote_Data;

                        response.Close();
                        reader.Close();

                        serverResponse = null;
                        request = null;

                        return Data;
                    }
                }

            }
            catch (System.Net.WebException ex)
            {
                // One retry per instance, with the same arguments.
                if (!Reafirmation)
                {
                    Reafirmation = true;
                    // The recursive call's result, including its own error object or null, is
                    // returned unchanged.
                    return deleteDo(Id_User, Bearer, Id_Home, Id_Room, Id_Window, Services);
                }
                else
                {
                    // Connection failure gives code 900 and the message from entry 756; anything
                    // else gives null.
                    if (ex.Status == System.Net.WebExceptionStatus.ConnectFailure)
                    {
                        Data.Ack = false;
                        Data.Error = new Error();
                        Data.Error.Code = Core.Errors.clsErrorCode.CONNECT_FAILURE;
                        Data.Error.Error_Message = Core.Errors.clsErrorCode.getErrorMessage(756);
                        return Data;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch
            {
                // Catches everything else, such as a parse failure or a null reply, and returns
                // null with no error code.
                return null;
            }
        }

        public void Dispose()
        {
            // No unmanaged resources are held, so Dispose only suppresses finalization and a using
            // block just scopes the instance.
            GC.SuppressFinalize(this);
        }
    }
    public class Error
    {
        public Int32 Code = 0;
        public String Error_Message = null;
    }

    public class Home_Data
    {
        public int Id_Home = 0;
    }

    public class Remote_Data
    {
        /// <summary>
        /// Ack defaults to true, so a reply that omits it reads as success.
        /// </summary>
        public Boolean Ack = true;
        public Error Error = null;
    }

    public class Services_Data
    {
        public String[] Services = null;
    }

    public class User_Data
    {
        public int Id_User = 0;
    }

    public class Window_Data
    {
        public String Id_Window = null;
    }
    public class RequestDeleteService
    {
        public Home_Data Home_Data = new Home_Data();
        public User_Data User_Data = new User_Data();
        public Window_Data Window_Data = new Window_Data();
        /// <summary>
        /// This is a plain string array, not the Services_Data class declared above.
        /// </summary>
        public String[] Services_Data = null;
    }

    public class ServerDeleteService
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }
}
