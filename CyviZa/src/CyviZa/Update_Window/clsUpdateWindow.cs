/*
 * Renames or re-describes a window through the home API. updateDo sends a PUT to the window's
 * updatings path under its home and room, with name and description as query parameters and an
 * empty body, and parses the JSON reply into Data. A first WebException triggers one retry. A
 * second one becomes a connection-failure record or null, and other exceptions return null.
 */
using System;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using System.Security.Cryptography.X509Certificates;
using System.Net.NetworkInformation;
using Core.Errors;
using Core.Environment;

namespace CyviZa.Update_Window
{
    public class clsUpdateWindow : IDisposable
    {
        /// <summary>
        /// Set by the first WebException and never cleared, so only the first failing call on an
        /// instance is retried; later failures go straight to the error branch.
        /// </summary>
        bool Reafirmation = false;
        public Remote_Data Data = new Remote_Data();        

        public Remote_Data updateDo(int Id_User,string Bearer, int Id_Home,int Id_Room,string Id_Window,string Name,string Description)
        {
            try
            {
                // A null name or description becomes an empty parameter, and escaping turns e.g.
                // "Sala 1" into "Sala%201"; the window id is inserted as given.
                var url = "https://www.homeapi.example:" + clsEnvironment.Port + "/hope/" + clsEnvironment.Version + "/homes/" + Convert.ToString(Id_Home) + "/rooms/" + Convert.ToString(Id_Room) + "/windows/" + Id_Window + "/updatings?name="+ Uri.EscapeDataString(Name ?? "") + "&description=" + Uri.EscapeDataString(Description ?? "");


                var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                ServicePointManager.DefaultConnectionLimit = 120;
                httpWebRequest.Method = "PUT";
                httpWebRequest.Timeout = 6000;
                httpWebRequest.Proxy = null;
                httpWebRequest.KeepAlive = false;
                httpWebRequest.ReadWriteTimeout = 9000;
                httpWebRequest.ContentLength = 0;
                httpWebRequest.PreAuthenticate = true;
                httpWebRequest.Headers.Add("Authorization", "Bearer " + Bearer);                

                WebResponse response = httpWebRequest.GetResponse();
                var streamReader = new StreamReader(response.GetResponseStream());
                var result = streamReader.ReadToEnd().Trim();                
                ServerUpdateWindow json = new ServerUpdateWindow();
                // A literal null reply makes the next line throw a NullReferenceException, which
                // the general catch returns as null without a retry.
                json = JsonConvert.DeserializeObject<ServerUpdateWindow>(result);
                Data = json.Remote_Data;
                response.Close();
                streamReader.Close();
                json = null;
                httpWebRequest = null;
                return Data;
            }
            catch (WebException net)
            {
                if (!Reafirmation)
                {
                    Reafirmation = true;
                    // The retry reuses every argument; its own WebException lands in its own catch
                    // with the flag already set.
                    return updateDo(Id_User, Bearer, Id_Home,Id_Room, Id_Window, Name, Description);
                }
                else
                {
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
        /// Defaults to true, unlike the other Remote_Data types, so a reply that omits Ack reads as
        /// success.
        /// </summary>
        public bool Ack = true;
        public Error Error = null;
    }

    public class User_Data
    {
        public int Id_User = 0;
    }

    public class Window_Data
    {
        public string Id_Window = null;
        public string Name = null;
        public string Description = null;
    }
}
