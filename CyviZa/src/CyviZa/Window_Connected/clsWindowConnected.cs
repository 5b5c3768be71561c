/*
 * Queries connection states from the home API at window, room or home level. getDo picks the URL
 * from which ids are given, sends a GET with the bearer token, and parses the reply into
 * Remote_Data, whose Window_Data array holds one id, active flag and date per window. A
 * WebException is retried once per instance. The second one becomes an error record for connection
 * failures and null otherwise.
 */
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;
using Core.Environment;
using Core.Errors;
using Newtonsoft.Json;

namespace CyviZa.Window_Connected

{
    public class Window_Connected : IDisposable
    {
        /// <summary>
        /// Stays true after the first WebException, so later calls on the same instance are not
        /// retried.
        /// </summary>
        bool Reafirmation = false;
        public Remote_Data Data = new Remote_Data();

        public Remote_Data getDo(int Id_User,string Bearer, int Id_Home,int Id_Room, string Id_Window)
        {
            try
            {
                String url;

                // A window id wins even when Id_Room is 0. With no window id, Id_Room 3 and
                // Id_Home 5 give .../homes/5/rooms/3/connections, and an Id_Room of 0 or below
                // drops to the home-level path.
                if (Id_Window != null)
                    url = "https://www.homeapi.example:" + clsEnvironment.Port + "/hope/" + clsEnvironment.Version + "/homes/" + Convert.ToString(Id_Home) + "/rooms/"+ Convert.ToString(Id_Room) + "/windows/" + Id_Window + "/connections";
                else if(Id_Room > 0)
                    url = "https://www.homeapi.example:" + clsEnvironment.Port + "/hope/" + clsEnvironment.Version + "/homes/" + Convert.ToString(Id_Home) + "/rooms/" + Convert.ToString(Id_Room) + "/connections";
                else
                    url = "https://www.homeapi.example:" + clsEnvironment.Port + "/hope/" + clsEnvironment.Version + "/homes/" + Convert.ToString(Id_Home) + "/connections";


                var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                ServicePointManager.DefaultConnectionLimit = 120;
                httpWebRequest.Method = "GET";
                // Six seconds for the response and nine for reading the body; exceeding either
                // raises a WebException and enters the retry path.
                httpWebRequest.Timeout = 6000;
                httpWebRequest.KeepAlive = false;
                httpWebRequest.Proxy = null;
                httpWebRequest.ReadWriteTimeout = 9000;
                httpWebRequest.PreAuthenticate = true;                
                httpWebRequest.Headers.Add("Authorization", "Bearer " + Bearer);

                using (WebResponse response = httpWebRequest.GetResponse())
                {
                    using (var streamReader = new StreamReader(response.GetResponseStream()))
                    {
                        var result = streamReader.ReadToEnd().Trim();
                        ServerWindowConnected json = new ServerWindowConnected();
                        json = JsonConvert.DeserializeObject<ServerWindowConnected>(result);
                        // Data is replaced only on success; a literal null reply throws here and
                        // the general catch returns null.
                        Data = json.Remote_Data;
                        response.Close();
                        streamReader.Close();
                        json = null;
                        httpWebRequest = null;
                        return Data;
                    }
                }
            }
            catch(WebException net)
            {
                if (!Reafirmation)
                {
                    Reafirmation = true;
                    return getDo(Id_User, Bearer, Id_Home, Id_Room, Id_Window);
                }
                else
                {
                    // Only a ConnectFailure status yields the error record; timeouts and HTTP
                    // error statuses return null.
                    if (net.Status == WebExceptionStatus.ConnectFailure)
                    {
                        // Fills the existing Data in place, so a Window_Data array from an earlier
                        // success stays alongside Ack false.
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
        public int Code = 0;
        public string Error_Message = null;
    }

    public class Home_Data
    {
        public int Id_Home = 0;
    }

    public class Remote_Data
    {
        /// <summary>
        /// Null when the reply omits it, or after a failure before any success, so callers must
        /// check before iterating.
        /// </summary>
        public Window_Data_Connection[] Window_Data = null;
        public bool Ack = false;
        public Error Error = null;
    }

    public class Window_Data
    {
        public string Id_Window = null;
    }

    public class Window_Data_Connection
    {
        public string Id_Window = null;
        public bool Active = false;
        public string Date = null;
    }   
}
