/*
 * Sends an authenticated DELETE for one window, addressed by home, room and window ids in the URL
 * path, and returns the reply's Remote_Data, which is also kept in the public Data field. A
 * WebException is retried once per instance by calling deleteDo again with the same arguments.
 * After that retry, a connection failure is reported in Data with Ack false and other failures as
 * null. The classes below give the JSON shapes used here and by JDeleteWindow.
 */
using System;

namespace CyviZa.Delete_Window
{
    public class clsDeleteWindow : IDisposable
    {
        /// <summary>
        /// Set by the first WebException and never reset, so at most one retry happens per
        /// instance.
        /// </summary>
        private Boolean Reafirmation = false;
        public Remote_Data Data = new Remote_Data();

        public Remote_Data deleteDo(int Id_User, string Bearer, int Id_Home, int Id_Room, String Id_Window)
        {
            try
            {
                //-------------------------------------------------------------------------
                //Ready the values for send:
                string url = "https://api.devicecloud.example:" + Core.Environment.clsEnvironment.Port + "/hope/" + Core.Environment.clsEnvironment.Version +
                    "/homes/" + System.Convert.ToString(Id_Home) + "/rooms/" + System.Convert.ToString(Id_Room) + "/windows/" + System.Convert.ToString(Id_Window) + "/deletions";

                // The path is built from the ids as text: home 4, room 2 and window "A1" give
                // homes/4/rooms/2/windows/A1/deletions, with the window string inserted as given.
                System.Net.HttpWebRequest request = System.Net.WebRequest.Create(url) as System.Net.HttpWebRequest;
                System.Net.ServicePointManager.DefaultConnectionLimit = 120;

                //-------------------------------------------------------------------------
                //Set to request format JSON:
                request.Method = "DELETE";
                request.Timeout = 6000;
                request.Proxy = null;
                request.KeepAlive = false;
                request.ReadWriteTimeout = 9000;
                // A DELETE with no body, so the length is declared as zero.
                request.ContentLength = 0;
                request.PreAuthenticate = true; // es importante si juntas dos métodos en la misma petición http
                request.Headers.Add("Authorization", "Bearer " + Bearer);

                using (System.Net.WebResponse response = request.GetResponse())
                {
                    using (System.IO.StreamReader reader = new System.IO.StreamReader(response.GetResponseStream()))
                    {
                        // The whole body is read before parsing. An empty or non-JSON body makes
                        // the parse or the Remote_Data access throw, which ends in the general
                        // catch and null.
                        String result = reader.ReadToEnd().Trim();
                        ServerDeleteWindow serverResponse = new ServerDeleteWindow();
                        serverResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<ServerDeleteWindow>(result);
                        // Data is replaced by the parsed object, so a caller holding the previous
                        // Data object does not see this reply.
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
                // Trace: a ConnectFailure on the first try sets the flag and recurses. If the
                // second try also fails to connect, it fills Data with CONNECT_FAILURE, and that
                // object travels back through this frame.
                if (!Reafirmation)
                {
                    Reafirmation = true;
                    return deleteDo(Id_User, Bearer, Id_Home, Id_Room, Id_Window);
                }
                else
                {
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
                return null;
            }

        }

        public void Dispose()
        {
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
        /// Ack defaults to true, so a reply without it counts as success.
        /// </summary>
        public Boolean Ack = true;
        public Error Error = null;
    }

    public class User_Data
    {
        public int Id_User = 0;
    }

    public class Window_Data
    {
        public String Id_Window = null;
    }

    public class RequestDeleteWindow
    {
        public User_Data User_Data = new User_Data();
        public Home_Data Home_Data = new Home_Data();
        public Window_Data Window_Data = new Window_Data();
    }

    public class ServerDeleteWindow
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }
}
