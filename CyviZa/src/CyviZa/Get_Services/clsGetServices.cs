/*
 * Fetches a window's service abilities from the home web service with an authenticated GET and
 * returns the deserialized reply. getDo builds the URL from the environment's port and version
 * plus the home, room and window ids. It reads the JSON body into ServerGetServices and keeps that
 * reply's Remote_Data in the Data field. A failed call ends either in a Remote_Data carrying an
 * Error or in null, so callers must check for both.
 */
using System;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using System.Security.Cryptography.X509Certificates;
using System.Net.NetworkInformation;
using Core.Errors;
using Core.Environment;

namespace CyviZa.Get_Services
{
    /// <summary>
    /// Lists the abilities of one window as an array of service codes.
    /// </summary>
    public class clsGetServices : IDisposable
    {
        bool Reafirmation = false;
        /// <summary>
        /// Replaced by the server's object on success. The connect-failure path later writes its
        /// error into whatever object this holds at that moment.
        /// </summary>
        public Remote_Data Data = new Remote_Data();
        

        public Remote_Data getDo(int Id_User,string Bearer, int Id_Home,int Id_Room, string Id_Window)
        {
            try
            {
                var url = "https://www.homeapi.example:"+clsEnvironment.Port+"/hope/"+clsEnvironment.Version+"/homes/" + Convert.ToString(Id_Home) + "/rooms/" + Convert.ToString(Id_Room) + "/windows/" + Id_Window + "/services/abilities";

                var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                // This changes the process-wide default for ServicePointManager, not just this
                // request.
                ServicePointManager.DefaultConnectionLimit = 120;
                httpWebRequest.Method = "GET";
                httpWebRequest.Proxy = null;
                httpWebRequest.KeepAlive = false;
                // Timeout (6 s) bounds GetResponse and ReadWriteTimeout (9 s) bounds reading the
                // body; when either expires, a WebException sends the call into the retry path.
                httpWebRequest.Timeout = 6000;
                httpWebRequest.ReadWriteTimeout = 9000;
                httpWebRequest.PreAuthenticate = true;
                httpWebRequest.Headers.Add("Authorization", "Bearer "+Bearer);

                // A non-success HTTP status makes GetResponse throw a WebException, so server
                // errors also go through the retry and then come back as null.
                using (WebResponse response = httpWebRequest.GetResponse())
                {
                    using (var streamReader = new StreamReader(response.GetResponseStream()))
                    {
                        var result = streamReader.ReadToEnd().Trim();
                        ServerGetServices json = new ServerGetServices();
                        // If the body deserializes to null, the next line throws, and the general
                        // catch returns null.
                        json = JsonConvert.DeserializeObject<ServerGetServices>(result);
                        Data = json.Remote_Data;

                        response.Close();
                        streamReader.Close();
                        json = null;
                        httpWebRequest = null;
                        return Data;
                    }
                }
            }
            catch (WebException net)
            {
                // One retry per instance; the flag is never cleared.
                if (!Reafirmation)
                {
                    Reafirmation = true;
                    // The retry runs with the flag already set, so its own failure goes straight
                    // to the else branch, which limits a call to two requests.
                    return getDo(Id_User, Bearer, Id_Home,Id_Room, Id_Window);
                }
                else
                {
                    // A connection failure comes back as Ack false with code 900, and any other
                    // error as null.
                    if (net.Status == WebExceptionStatus.ConnectFailure)
                    {
                        Data.Ack = false;
                        Data.Error = new Error();
                        Data.Error.Code = clsErrorCode.CONNECT_FAILURE;
                        Data.Error.Error_Message = clsErrorCode.getErrorMessage(756);
                        return Data;
                    }
                    else
                        return null;
                }
            }
            catch
            {
                // Non-web exceptions, such as malformed JSON, return null with no retry.
                return null;
            }
        }

        public void Dispose()
        {
            // This only suppresses finalization; the instance holds a flag and a data object, no
            // open handles.
            GC.SuppressFinalize(this);
        }
    }

    public class Error
    {
        public int Code = 0;
        public string Error_Message = null;
    }

    public class Home_Data
    {
        public int Id_Home = 0;
    }

    public class Remote_Data
    {
        public string Id_Window = null;
        /// <summary>
        /// Stays null when the server sends no service list.
        /// </summary>
        public string[] Services = null;
        /// <summary>
        /// Defaults to false, so a reply that omits Ack reads as not acknowledged.
        /// </summary>
        public bool Ack = false;
        public Error Error = null;
    }

    public class Window_Data
    {
        public string Id_Window = null;
    }

    public class RequestGetServices
    {
        public Home_Data Home_Data = new Home_Data();

        public Window_Data Window_Data = new Window_Data();
    }

    /// <summary>
    /// Mirrors the reply body: a top-level object whose Remote_Data member is what getDo returns.
    /// </summary>
    public class ServerGetServices
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }
}
