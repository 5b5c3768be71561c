/*
 * Sends an authenticated DELETE to the users deletion path and returns the reply's Remote_Data,
 * which it also keeps in the public Data field. On a WebException it calls deleteDo again once per
 * instance. After that retry, a connection failure is reported inside Data with Ack false, and any
 * other failure returns null.
 */
using System;

namespace CyviZa.Delete_User
{
    public class clsDeleteUser : IDisposable
    {
        /// <summary>
        /// One-shot retry flag: once set it stays set, so a failure on a later call of this
        /// instance gets no second try.
        /// </summary>
        private Boolean Reafirmation = false;
        public Remote_Data Data = new Remote_Data();

        public Remote_Data deleteDo(int Id_User, string Bearer)
        {
            try
            {
                //-------------------------------------------------------------------------
                //Ready the values for send:
                string url = "https://api.devicecloud.example:" + Core.Environment.clsEnvironment.Port + "/hope/" + Core.Environment.clsEnvironment.Version + "/users/deletion";

                // Each call builds a fresh request, so the recursive retry sends a new DELETE
                // rather than reusing this one.
                System.Net.HttpWebRequest request = System.Net.WebRequest.Create(url) as System.Net.HttpWebRequest;
                System.Net.ServicePointManager.DefaultConnectionLimit = 120;

                //-------------------------------------------------------------------------
                //Set to request format JSON:
                request.Method = "DELETE";
                // Timeout bounds the wait in GetResponse (6 s) and ReadWriteTimeout bounds each
                // read of the body (9 s). When either expires, a WebException with status Timeout
                // is raised; it is retried once and then returns null.
                request.Timeout = 6000;
                request.Proxy = null;
                request.KeepAlive = false;
                request.ReadWriteTimeout = 9000;
                request.PreAuthenticate = true; // es importante si juntas dos métodos en la misma petición http
                request.Headers.Add("Authorization", "Bearer " + Bearer);

                using (System.Net.WebResponse response = request.GetResponse())
                {
                    using (System.IO.StreamReader reader = new System.IO.StreamReader(response.GetResponseStream()))
                    {
                        String result = reader.ReadToEnd().Trim();
                        ServerDeleteUser serverResponse = new ServerDeleteUser();
                        serverResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<ServerDeleteUser>(result);
                        Data = serverResponse.Remote_Data;

                        response.Close();
                        reader.Close();

                        serverResponse = null;
                        request = null;

                        return this.Data;
                    }
                }
            }
            catch (System.Net.WebException ex)
            {
                if (!Reafirmation)
                {
                    Reafirmation = true;
                    return deleteDo(Id_User, Bearer);
                }
                else
                {

                    // Only ConnectFailure becomes a reported error. Timeouts, name resolution
                    // failures and HTTP error statuses on the second try all return null.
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
                // Parse errors and other non-web exceptions return null at once.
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
        /// <summary>
        /// Ack defaults to true, so a reply that omits Ack, or omits Remote_Data altogether, reads
        /// as success.
        /// </summary>
        public Boolean Ack = true;
        public Error Error = null;
    }

    public class User_Data
    {
        public int Id_User = 0;
    }

    public class RequestDeleteUser
    {
        public User_Data User_Data = new User_Data();
    }

    public class ServerDeleteUser
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }
}
