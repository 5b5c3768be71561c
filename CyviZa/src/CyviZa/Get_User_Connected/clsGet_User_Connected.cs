/*
 * Fetches a home's user state from the remote API with a bearer-authenticated GET and returns it
 * as a Remote_Data object. getDo builds the URL from Id_Home, reads the JSON body, deserializes it
 * into ServerGetUserConnected and keeps the inner Remote_Data in the Data field. On a WebException
 * it retries once per instance. After that, a connect failure returns Data with Ack false and an
 * error, and any other failure returns null. JGetUserConnected separately turns ids into request
 * JSON and parses response JSON into the same types.
 */
using System;
using System.IO;
using System.Net;
using Newtonsoft.Json;

namespace CyviZa.Get_User_Connected
{
    public class Get_User_Connected : IDisposable
    {
        /// <summary>
        /// Controls getDo's single retry. No shown code sets it back to false, so an instance
        /// retries at most once over all of its calls.
        /// </summary>
        bool Reafirmation = false;
        public Remote_Data Data = new Remote_Data();

        public Remote_Data getDo(int Id_User, string Bearer, int Id_Home)
        {
            try
            {

                // Port and version come from clsEnvironment, as in the other clients.
                string url = "https://api.service.example:" + Core.Environment.clsEnvironment.Port +
                             "/hope/" + Core.Environment.clsEnvironment.Version + "/homes/" + Convert.ToString(Id_Home) + "/user_states";


                HttpWebRequest _HttpWebRequest = WebRequest.Create(url) as HttpWebRequest;

                // This is a process-wide ServicePointManager setting, applied again on every call.
                // It caps connections per host for all requests in the process.
                ServicePointManager.DefaultConnectionLimit = 20;

                _HttpWebRequest.Method = "GET";
                // Timeout (6000 ms) limits the wait in GetResponse, and ReadWriteTimeout (9000 ms)
                // limits reads from the response stream. If either expires, a WebException with
                // status Timeout is raised, which returns null after the retry.
                _HttpWebRequest.Timeout = 6000;
                _HttpWebRequest.KeepAlive = false;
                _HttpWebRequest.Proxy = null;
                _HttpWebRequest.ReadWriteTimeout = 9000;
                _HttpWebRequest.PreAuthenticate = true;
                _HttpWebRequest.Headers.Add("Authorization", "Bearer " + Bearer);

                #region ERRORES DE CONEXIÓN

                // GetResponse throws a WebException for non-success HTTP statuses as well as for
                // network faults, so replies such as 401 go to the catch and are never parsed
                // here.
                using (WebResponse _Response = _HttpWebRequest.GetResponse())
                {
                    using (StreamReader _Stream = new StreamReader(_Response.GetResponseStream()))
                    {
                        //Leemos la respuesta
                        string _Response_Json = _Stream.ReadToEnd().Trim();

                        ServerGetUserConnected _RESPONSE = new ServerGetUserConnected();
                        _RESPONSE = JsonConvert.DeserializeObject<ServerGetUserConnected>(_Response_Json);

                        // If the body has no Remote_Data key, the default instance from
                        // ServerGetUserConnected remains, with Ack false and ids 0. An explicit
                        // JSON null makes Data null.
                        Data = _RESPONSE.Remote_Data;

                        //Cerramos la respuesta WEB
                        _Response.Close();

                        //Cerramos la lectura de Stream
                        _Stream.Close();

                        _RESPONSE = null;
                        _HttpWebRequest = null;

                        return Data;
                    }
                }

                #endregion
            }
            catch (WebException ex)
            {
                #region REAFIRMACIÓN

                // On the first failure the flag is set and getDo runs again with the same
                // arguments. If the nested call also fails, it sees the flag and falls through to
                // the status check, so one call sends at most two requests.
                if (Reafirmation == false)
                {
                    Reafirmation = true;
                    return getDo(Id_User, Bearer, Id_Home);
                }

                #endregion

                #region CONNECT ERROR

                // Only ConnectFailure produces an error object. Timeout, ProtocolError and other
                // statuses return null, so callers must handle both null and an Ack false result.
                if (ex.Status == WebExceptionStatus.ConnectFailure)
                {

                    Data.Ack = false;
                    Data.Error = new Error();
                    Data.Error.Code = Core.Errors.clsErrorCode.CONNECT_FAILURE;
                    Data.Error.Error_Message = Core.Errors.clsErrorCode.getErrorMessage(756);

                    return Data;
                }

                #endregion

                #region OTROS ERRORES

                else
                {
                    return null;
                }

                #endregion

            }
            catch
            {
                #region GENERAL CATCH

                // Any other exception, such as a JSON parse error, also returns null.
                return null;

                #endregion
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
        public int Id_Home = 0;
        public int Id_User = 0;
        public Boolean Active = false;
        public string Date = null;

        public Boolean Ack = false;
        public Error Error = null;
    }

    public class User_Data
    {
        public int Id_User = 0;
    }

    public class RequestGetUserConnected
    {
        public User_Data User_Data = new User_Data();
        public Home_Data Home_Data = new Home_Data();
    }

    public class ServerGetUserConnected
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }

    public class JGetUserConnected
    {
        /// <summary>
        /// Example: zip(3, 5) gives {"User_Data":{"Id_User":5},"Home_Data":{"Id_Home":3}}.
        /// </summary>
        public string zip(int Id_Home, int Id_User)
        {
            RequestGetUserConnected _RequestGetUserConnected = new RequestGetUserConnected();
            _RequestGetUserConnected.User_Data.Id_User = Id_User;
            _RequestGetUserConnected.Home_Data.Id_Home = Id_Home;


            return JsonConvert.SerializeObject(_RequestGetUserConnected);
        }

        /// <summary>
        /// Returns null if the text fails to parse. It also returns null if the text parses to
        /// null, because reading Remote_Data then throws inside the try.
        /// </summary>
        public Remote_Data unzip(string JSON)
        {
            try
            {
                ServerGetUserConnected _ServerGetUserConnected = new ServerGetUserConnected();
                _ServerGetUserConnected = JsonConvert.DeserializeObject<ServerGetUserConnected>(JSON);

                return _ServerGetUserConnected.Remote_Data;
            }
            catch
            {
                #region GENERAL CATCH

                return null;

                #endregion
            }
        }
    }
}
