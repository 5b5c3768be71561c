/*
 * Sends an authenticated PUT that changes a password, with the new password in the query string
 * and the bearer token in the Authorization header. changeDo parses the JSON reply, stores its
 * Remote_Data in the public Data field and returns it. A WebException causes one recursive retry
 * per instance. After that retry, a connection failure comes back as an Error inside Data and any
 * other failure as null.
 */
using System;

namespace CyviZa.Change_User_Pass
{
    public class clsChangeUserPass : IDisposable
    {
        /// <summary>
        /// Set by the first WebException and never cleared, so only the first failure in this
        /// object's lifetime is retried.
        /// </summary>
        private Boolean Reafirmation = false;
        public Remote_Data Data = new Remote_Data();

        public Remote_Data changeDo(int Id_User, string Bearer, string NewPass)
        {
            try
            {
                //-------------------------------------------------------------------------
                //Ready the values for send:
                string url = "https://api.devicecloud.example:" + Core.Environment.clsEnvironment.Port + "/hope/" + Core.Environment.clsEnvironment.Version + "/users/passwords?newpass=" + Uri.EscapeDataString(NewPass ?? String.Empty);

                // The url above escapes the password, so "a b&c" becomes "a%20b%26c" and stays a
                // single newpass value; a null password gives an empty value.
                System.Net.HttpWebRequest request = System.Net.WebRequest.Create(url) as System.Net.HttpWebRequest;
                System.Net.ServicePointManager.DefaultConnectionLimit = 120;

                //-------------------------------------------------------------------------
                //Set to request format JSON:
                request.Method = "PUT";
                request.Timeout = 6000;
                request.Proxy = null;
                request.KeepAlive = false;
                request.ReadWriteTimeout = 9000;
                // No body is written, because the data travels in the URL.
                request.ContentLength = 0;
                request.PreAuthenticate = true; // es importante si juntas dos métodos en la misma petición http
                request.Headers.Add("Authorization", "Bearer " + Bearer);

                // GetResponse throws WebException for network failures and for HTTP error statuses
                // alike, so both reach the retry.
                using (System.Net.WebResponse response = request.GetResponse())
                {
                    using (System.IO.StreamReader reader = new System.IO.StreamReader(response.GetResponseStream()))
                    {
                        String result = reader.ReadToEnd().Trim();
                        ServerChangeUserPass serverResponse = new ServerChangeUserPass();
                        serverResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<ServerChangeUserPass>(result);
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

                // Trace: a first ConnectFailure sets the flag and calls changeDo again. If that
                // call also fails to connect, it returns Data with Ack false, and this frame
                // passes that object on.
                if (!Reafirmation)
                {
                    Reafirmation = true;
                    return changeDo(Id_User, Bearer, NewPass);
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
                // Other exceptions, such as malformed JSON, return null with no retry.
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
        public Boolean Ack = false;
        public Error Error = null;
    }

    public class User_Data
    {
        public String User;
        public String Pass;
    }

    public class RequestChangeUserPass
    {
        public User_Data User_Data = new User_Data();
    }

    public class ServerChangeUserPass
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }
}
