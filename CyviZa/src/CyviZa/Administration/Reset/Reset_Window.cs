using System;

namespace CyviZa.Administration.Reset
{
    /// <summary>
    /// Factory-resets one window through the cloud service, retrying once if the network fails.
    /// </summary>
    public class Reset_Window : IDisposable
    {
        private Boolean Reafirmation = false;
        public Remote_Data Data = new Remote_Data();

        /// <summary>
        /// Returns the server's reply, a filled connection error, or null for any other failure.
        /// </summary>
        public Remote_Data setDo(int Id_User, string Bearer, int Id_Home, int Id_Room, String Id_Window, int Op, String Date)
        {
            try
            {
                //-------------------------------------------------------------------------
                //Ready the values for send:
                string url = "https://api.devicecloud.example:" + Core.Environment.clsEnvironment.Port + "/hope/" + Core.Environment.clsEnvironment.Version +
                    "/homes/" + System.Convert.ToString(Id_Home) + "/rooms/" + System.Convert.ToString(Id_Room) + "/windows/" + Id_Window + "/resets?op=" + System.Convert.ToString(Op) + "&date=" + Date;

                System.Net.HttpWebRequest request = System.Net.WebRequest.Create(url) as System.Net.HttpWebRequest;
                System.Net.ServicePointManager.DefaultConnectionLimit = 120;

                //-------------------------------------------------------------------------
                //POST with an empty body; all parameters travel in the URL:
                request.Method = "POST";
                request.Timeout = 6000;
                request.Proxy = null;
                request.KeepAlive = false;
                request.ReadWriteTimeout = 9000;
                request.ContentLength = 0;
                request.PreAuthenticate = true;
                request.Headers.Add("Authorization", "Bearer " + Bearer);

                using (System.Net.WebResponse response = request.GetResponse())
                {
                    using (System.IO.StreamReader reader = new System.IO.StreamReader(response.GetResponseStream()))
                    {
                        String result = reader.ReadToEnd().Trim();
                        ServerResetWindow serverResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<ServerResetWindow>(result);
                        Data = serverResponse.Remote_Data;

                        response.Close();
                        reader.Close();

                        return Data;
                    }
                }
            }
            catch (System.Net.WebException ex)
            {
                if (!Reafirmation)
                {
                    Reafirmation = true;
                    return setDo(Id_User, Bearer, Id_Home, Id_Room, Id_Window, Op, Date);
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

    public class Remote_Data
    {
        public Boolean Ack = true;
        public Error Error = null;
    }

    public class ServerResetWindow
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }
}
