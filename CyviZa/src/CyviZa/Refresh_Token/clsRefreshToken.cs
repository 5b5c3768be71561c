/*
 * Sends an authenticated PUT with an empty body to a users/refresh endpoint built from the
 * environment's port and version, then parses the JSON reply into ServerRefreshToken and returns
 * its Remote_Data. On a WebException it retries once per instance. After that, a connection
 * failure becomes a Remote_Data with Ack false and an error code, and any other failure returns
 * null. The public Data field keeps the last parsed or error result on the object.
 */
using System;
using Newtonsoft.Json;

namespace CyviZa.Refresh_Token
{
    public class clsRefreshToken : IDisposable
    {
        /// <summary>
        /// Set on the first WebException and never cleared, so an instance retries at most once
        /// over its whole lifetime; later failing calls skip the retry.
        /// </summary>
        private Boolean Reafirmation = false;
        public Remote_Data Data = new Remote_Data();

        /// <summary>
        /// Id_User and Puk are only passed on to the retry; the request itself carries just the
        /// bearer token.
        /// </summary>
        public Remote_Data changeDo(int Id_User, string Bearer, string Puk)
        {
            try
            {
                //-------------------------------------------------------------------------
                //Ready the values for send:
                string url = "https://api.devicecloud.example:" + Core.Environment.clsEnvironment.Port + "/hope/" + Core.Environment.clsEnvironment.Version + "/users/refresh";

                System.Net.HttpWebRequest request = System.Net.WebRequest.Create(url) as System.Net.HttpWebRequest;
                System.Net.ServicePointManager.DefaultConnectionLimit = 120;

                //-------------------------------------------------------------------------
                //Set to request format JSON:
                request.Method = "PUT";
                request.Timeout = 6000;
                request.Proxy = null;
                request.KeepAlive = false;
                request.ReadWriteTimeout = 9000;
                // A zero length sends the PUT with no body, so the Authorization header is the
                // whole payload.
                request.ContentLength = 0;
                request.PreAuthenticate = true; // es importante si juntas dos métodos en la misma petición http
                request.Headers.Add("Authorization", "Bearer " + Bearer);

                using (System.Net.WebResponse response = request.GetResponse())
                {
                    using (System.IO.StreamReader reader = new System.IO.StreamReader(response.GetResponseStream()))
                    {
                        String result = reader.ReadToEnd().Trim();
                        ServerRefreshToken serverResponse = new ServerRefreshToken();
                        // Fields missing from the JSON keep their defaults, e.g. Ack stays false.
                        serverResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<ServerRefreshToken>(result);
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
                    // Recurses with the same arguments; because the flag is now set, a second
                    // failure goes to the else branch instead of looping.
                    return changeDo(Id_User, Bearer, Puk);
                }
                else
                {
                    if (ex.Status == System.Net.WebExceptionStatus.ConnectFailure)
                    {
                        // Data is reused, so Pin and Expires_in from an earlier success stay next
                        // to the error.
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
                // Any non-web failure, such as malformed JSON, returns null without a retry.
                return null;
            }
        }

        public void Dispose()
        {
            // The class holds nothing to release; this only suppresses finalization.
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
        public String Pin = null;
        public String Expires_in = null;
        public Boolean Ack = false;
        public Error Error = null;
    }

    public class User_Data
    {
        public String User;
        public String Pass;
    }

    public class RequestRefreshToken
    {
        public User_Data User_Data = new User_Data();
    }

    public class ServerRefreshToken
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }
}
