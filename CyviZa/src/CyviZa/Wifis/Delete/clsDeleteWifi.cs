/*
 * Removes a Wi-Fi network, given by SSID, BSSID and device id, from a home on the remote service
 * with an authenticated DELETE, and returns the acknowledgement as Remote_Data. delete builds the
 * request, parses the reply through ServerDeleteWifi and stores it in the public Data field.
 * Reafirmation allows one resend per instance after a WebException; once it is spent, a connection
 * failure yields Data carrying an error and any other failure yields null.
 */
using System;
using System.IO;
using System.Net;
using Newtonsoft.Json;

namespace CyviZa.Wifis.Delete
{
    public class clsDeleteWifi :IDisposable
    {
        /// <summary>
        /// Never reset: the first failing call on an instance uses the only resend.
        /// </summary>
        bool Reafirmation = false;
        public Remote_Data Data = new Remote_Data();

        public Remote_Data delete(int Id_User, string Bearer, int Id_Home,string ssid, string bssid, string device_id)
        {
            try
            {

                // ssid, bssid and device_id are escaped as query values.
                string url = "https://api.service.example:" + Core.Environment.clsEnvironment.Port + "/" + "hope/" + Core.Environment.clsEnvironment.Version + "/homes/" + Convert.ToString(Id_Home)
                    + "/wifis?ssid=" + Uri.EscapeDataString(ssid ?? "") + "&bssid=" + Uri.EscapeDataString(bssid ?? "") + "&deviceid=" + Uri.EscapeDataString(device_id ?? "");

                // A null ssid, bssid or device_id becomes an empty parameter, and a value such as
                // "a b" is sent as a%20b.
                HttpWebRequest _HttpWebRequest = WebRequest.Create(url) as HttpWebRequest;

                ServicePointManager.DefaultConnectionLimit = 20;

                _HttpWebRequest.Method = "DELETE";
                // Timeout covers waiting for the response (6 s); ReadWriteTimeout covers each body
                // read (9 s).
                _HttpWebRequest.Timeout = 6000;
                _HttpWebRequest.KeepAlive = false;
                _HttpWebRequest.Proxy = null;
                _HttpWebRequest.ReadWriteTimeout = 9000;
                _HttpWebRequest.ContentType = "text/html; charset=utf-8";
                // The DELETE sends no body, hence the zero length.
                _HttpWebRequest.ContentLength = 0;

                _HttpWebRequest.PreAuthenticate = true;
                _HttpWebRequest.Headers.Add("Authorization", "Bearer " + Bearer);

                #region ERRORES DE CONEXIÓN

                using (WebResponse _Response = _HttpWebRequest.GetResponse())
                {
                    using (StreamReader _Stream = new StreamReader(_Response.GetResponseStream()))
                    {
                        //Leemos la respuesta
                        string _Response_Json = _Stream.ReadToEnd().Trim();

                        ServerDeleteWifi _RESPONSE = new ServerDeleteWifi();
                        _RESPONSE = JsonConvert.DeserializeObject<ServerDeleteWifi>(_Response_Json);

                        // If the reply is empty or JSON null, _RESPONSE is null and this throws,
                        // so the general catch returns null.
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

                if (Reafirmation == false)
                {
                    Reafirmation = true;
                    // Sends again with a new request object; since the flag is set, the nested
                    // call's failure handling decides the result.
                    return delete(Id_User, Bearer, Id_Home,ssid,bssid,device_id);
                }

                #endregion

                #region CONNECT ERROR

                // Other statuses, such as Timeout or ProtocolError from an HTTP error code, return
                // null.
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

    public class Remote_Data
    {
        /// <summary>
        /// True by default, so Ack missing from the reply reads as success.
        /// </summary>
        public Boolean Ack = true;
        public Error Error = null;
    }

    public class ServerDeleteWifi
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }

    public class JDeleteWifi
    {
        /// <summary>
        /// Returns null if parsing throws or gives null; without a Remote_Data member the default
        /// instance, Ack true, is returned.
        /// </summary>
        public Remote_Data unzip(string JSON)
        {
            try
            {
                ServerDeleteWifi _ServerDeleteWifi = new ServerDeleteWifi();
                _ServerDeleteWifi = JsonConvert.DeserializeObject<ServerDeleteWifi>(JSON);

                return _ServerDeleteWifi.Remote_Data;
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
