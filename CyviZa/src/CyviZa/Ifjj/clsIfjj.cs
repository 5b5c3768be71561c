/*
 * Fetches the ifjj record of one window from the home API. getDo builds the URL from
 * clsEnvironment's port and version plus the home and window ids, and sends a GET with the bearer
 * token. It parses the JSON reply into Remote_Data, keeps it in Data and returns it. Any failure,
 * whether network or parsing, yields null and leaves Data as it was.
 */
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;
using Core.Environment;
using Core.Errors;
using Newtonsoft.Json;


namespace CyviZa.Ifjj
{
    public class clsIfjj : IDisposable
    {        
        public Remote_Data Data = new Remote_Data();

        public Remote_Data getDo(int Id_User,string Bearer, int Id_Home, string Id_Window)
        {
            try
            {
                String url = null;

                url = "https://www.homeapi.example:" + clsEnvironment.Port + "/hope/" + clsEnvironment.Version + "/homes/" + Convert.ToString(Id_Home) + "/windows/" + Id_Window + "/ifjj";
                


                var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                // This is a process-wide ServicePointManager setting, not a per-request one; the
                // other request classes set 120, so the limit in force depends on which one ran
                // last.
                ServicePointManager.DefaultConnectionLimit = 4;
                httpWebRequest.Method = "GET";
                // Both limits are one second; a slower server raises a WebException, which the
                // catch turns into null with no retry here.
                httpWebRequest.Timeout = 1000;
                httpWebRequest.KeepAlive = false;
                httpWebRequest.Proxy = null;
                httpWebRequest.ReadWriteTimeout = 1000;
                httpWebRequest.PreAuthenticate = true;
                httpWebRequest.Headers.Add("Authorization", "Bearer " + Bearer);

                // GetResponse also throws for HTTP error statuses such as 401 or 500, so those end
                // in null too.
                using (WebResponse response = httpWebRequest.GetResponse())
                {
                    using (var streamReader = new StreamReader(response.GetResponseStream()))
                    {
                        var result = streamReader.ReadToEnd().Trim();
                        ServerIfjj json = new ServerIfjj();
                        json = JsonConvert.DeserializeObject<ServerIfjj>(result);
                        Data = json.Remote_Data;

                        response.Close();
                        streamReader.Close();
                        json = null;
                        httpWebRequest = null;
                        return Data;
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
        public int Code = 0;
        public string Error_Message = null;
    }

    public class Home_Data
    {
        public int Id_Home = 0;
    }

    public class Remote_Data
    {
        public string Idl_Session = null;
        public string Expire_In = null;
        public bool Ack = false;
        public Error Error = null;
    }

    public class Window_Data
    {
        public string Id_Window = null;
    }
}
