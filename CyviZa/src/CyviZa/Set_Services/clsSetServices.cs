/*
 * Sends an authenticated POST for one window in which all data sits in the URL: home, room and
 * window ids in the path and the service in the query string. setDo parses the reply, stores its
 * Remote_Data in the public Data field and returns it. A WebException is retried once per
 * instance. After that retry, a connection failure is reported in Data with Ack false and other
 * failures as null.
 */
using System;

namespace CyviZa.Set_Services
{
    public class clsSetServices : IDisposable
    {
        /// <summary>
        /// Never reset after the first WebException, so a later failure of this instance gets no
        /// retry.
        /// </summary>
        private Boolean Reafirmation = false;
        public Remote_Data Data = new Remote_Data();

        public Remote_Data setDo(int Id_User, string Bearer, int Id_Home, int Id_Room, String Id_Window, String Services)
        {
            try
            {
                //-------------------------------------------------------------------------
                //Ready the values for send:
                string url = "https://api.devicecloud.example:" + Core.Environment.clsEnvironment.Port + "/hope/" + Core.Environment.clsEnvironment.Version + 
                    "/homes/" + System.Convert.ToString(Id_Home) + "/rooms/" + Id_Room.ToString() + "/windows/" + Id_Window + "/services/creations?service=" + Services;

                // Id_Window and Services go into the url as given: home 4, room 2, window "A1" and
                // service "x" give homes/4/rooms/2/windows/A1/services/creations?service=x. A null
                // service leaves the value empty.
                System.Net.HttpWebRequest request = System.Net.WebRequest.Create(url) as System.Net.HttpWebRequest;
                System.Net.ServicePointManager.DefaultConnectionLimit = 120;

                //-------------------------------------------------------------------------
                //Set to request format JSON:
                request.Method = "POST";
                request.Proxy = null;
                request.KeepAlive = false;
                request.Timeout = 6000;
                request.ReadWriteTimeout = 9000;
                // Nothing is written to the request stream, so the length is declared as zero.
                request.ContentLength = 0;
                request.PreAuthenticate = true; // es importante si juntas dos métodos en la misma petición http
                request.Headers.Add("Authorization", "Bearer " + Bearer);

                using (System.Net.WebResponse response = request.GetResponse())
                {
                    using (System.IO.StreamReader reader = new System.IO.StreamReader(response.GetResponseStream()))
                    {
                        // The reply body is read whole. Empty or malformed JSON makes the parse or
                        // the Remote_Data access throw into the general catch.
                        String result = reader.ReadToEnd().Trim();
                        ServerSetServices serverResponse = new ServerSetServices();
                        serverResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<ServerSetServices>(result);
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
                if (!Reafirmation)
                {
                    Reafirmation = true;
                    return setDo(Id_User, Bearer, Id_Home, Id_Room, Id_Window, Services);
                }
                else
                {
                    // Only a connect failure on the retry is reported. For example, a 500 on both
                    // tries surfaces as ProtocolError and returns null.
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
        /// Ack defaults to false, so a reply without it reads as a failure.
        /// </summary>
        public Boolean Ack = false;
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
    public class RequestSetServices
    {
        public User_Data User_Data = new User_Data();
        public Home_Data Home_Data = new Home_Data();
        public Window_Data Window_Data = new Window_Data();
        /// <summary>
        /// A plain string array, serialized as a bare JSON array under the Services_Data key.
        /// </summary>
        public String[] Services_Data = null;
    }

    public class ServerSetServices
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }
}
