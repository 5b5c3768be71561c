/*
 * Reads the last recorded state of a window from the home web service with an authenticated GET on
 * its states path. getDo returns the reply's Remote_Data, whose Date stays the raw string the
 * server sent, and stores that object in the Data field. When the retry also fails, the call ends
 * in either an error-carrying Data or null. The retry flag lives on the instance, so only a new
 * instance retries again after a failure.
 */
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;
using Core.Environment;
using Core.Errors;
using Newtonsoft.Json;


namespace CyviZa.Last_Update
{
    /// <summary>
    /// Reads the last recorded state of one window.
    /// </summary>
    public class clsLastUpdate : IDisposable
    {
        bool Reafirmation = false;
        public Remote_Data Data = new Remote_Data();

        public Remote_Data getDo(int Id_User,string Bearer, int Id_Home,int Id_Room, string Id_Window)
        {
            try
            {
                // Needs home, room and window ids; no scope fallback applies here.
                var url = "https://www.homeapi.example:"+clsEnvironment.Port+"/hope/"+clsEnvironment .Version + "/homes/" + Convert.ToString(Id_Home) + "/rooms/" + Convert.ToString(Id_Room) + "/windows/" + Id_Window + "/states";        

                // The setup matches the abilities request: 120 connections process-wide, no proxy,
                // no keep-alive, a 6 s response timeout and a 9 s read timeout.
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                ServicePointManager.DefaultConnectionLimit = 120;
                httpWebRequest.Method = "GET";
                httpWebRequest.Timeout = 6000;
                httpWebRequest.KeepAlive = false;
                httpWebRequest.Proxy = null;
                httpWebRequest.ReadWriteTimeout = 9000;
                httpWebRequest.PreAuthenticate = true;
                httpWebRequest.Headers.Add("Authorization", "Bearer "+Bearer);

                // Non-success HTTP statuses surface here as a WebException.
                using (WebResponse response = httpWebRequest.GetResponse())
                {
                    using (var streamReader = new StreamReader(response.GetResponseStream()))
                    {
                        var result = streamReader.ReadToEnd().Trim();
                        ServerLastUpdate json = new ServerLastUpdate();
                        // Unknown JSON fields are ignored, and missing ones keep the field
                        // initializers of Remote_Data.
                        json = JsonConvert.DeserializeObject<ServerLastUpdate>(result);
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
                // The Reafirmation flag allows only one retry for the lifetime of the instance.
                if (!Reafirmation)
                {
                    Reafirmation = true;
                    // The nested call sees the flag already set, so a failure there falls to the
                    // else branch instead of recursing again.
                    return getDo(Id_User, Bearer, Id_Home,Id_Room, Id_Window);
                }
                else
                {
                    // Only a connection failure is reported through Ack and Error; any other error
                    // returns null.
                    if (net.Status == WebExceptionStatus.ConnectFailure)
                    {
                        // This writes into the current Data object, so if an earlier call on this
                        // instance succeeded, that earlier reply is overwritten in place,
                        // including for any caller still holding it.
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
                // Any other exception, such as a JSON parse error or a body that deserializes to
                // null, yields null without retry.
                return null;
            }
        }

        public void Dispose()
        {
            // This only suppresses finalization; the response and reader are already disposed
            // inside getDo.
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

    /// <summary>
    /// Ack defaults to true, so a reply without an Ack field reads as acknowledged.
    /// </summary>
    public class Remote_Data
    {
        public string Id_Window = null;
        /// <summary>
        /// Carried exactly as received; no date parsing happens here.
        /// </summary>
        public string Date = null;
        public bool Ack = true;
        public Error Error = null;
    }

    public class Window_Data
    {
        public string Id_Window = null;
    }   
}
