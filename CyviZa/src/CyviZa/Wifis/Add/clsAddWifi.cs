/*
 * Registers a Wi-Fi network, identified by SSID, BSSID and device id, for a home on the remote
 * service with an authenticated POST, and returns the acknowledgement as Remote_Data. add sends
 * the query-only request, parses the reply through ServerAddWifi and keeps the result in the
 * public Data field. After the first WebException on an instance the POST is sent once more; a
 * later failure returns Data marked with an error for a connection failure and null otherwise.
 */
using System;
using System.IO;
using System.Net;
using Newtonsoft.Json;

namespace CyviZa.Wifis.Add
{
    public class clsAddWifi :IDisposable
    {
        bool Reafirmation = false;
        public Remote_Data Data = new Remote_Data();

        public Remote_Data add(string Bearer, int Id_Home,string ssid, string bssid, string device_id)
        {
            try
            {

                // Query values are escaped, so reserved characters in ssid or bssid
                // stay within their parameter.
                string url = "https://api.service.example:" + Core.Environment.clsEnvironment.Port + "/" + "hope/" + Core.Environment.clsEnvironment.Version + "/homes/" + Convert.ToString(Id_Home)
                    + "/wifis?ssid=" + Uri.EscapeDataString(ssid ?? "") + "&bssid=" + Uri.EscapeDataString(bssid ?? "") + "&deviceid=" + Uri.EscapeDataString(device_id ?? "");

                // With ssid "A&B" and a null bssid the URL built above ends in
                // ssid=A%26B&bssid=&deviceid=..., since null becomes an empty value.
                HttpWebRequest _HttpWebRequest = WebRequest.Create(url) as HttpWebRequest;

                ServicePointManager.DefaultConnectionLimit = 20;

                _HttpWebRequest.Method = "POST";
                _HttpWebRequest.Timeout = 6000;
                _HttpWebRequest.KeepAlive = false;
                _HttpWebRequest.Proxy = null;
                _HttpWebRequest.ReadWriteTimeout = 9000;
                _HttpWebRequest.ContentType = "text/html; charset=utf-8";
                // No body is written, so the POST declares zero length; the content type describes
                // that empty body.
                _HttpWebRequest.ContentLength = 0;


                _HttpWebRequest.PreAuthenticate = true;
                _HttpWebRequest.Headers.Add("Authorization", "Bearer " + Bearer);

                #region ERRORES DE CONEXIÓN

                // Any WebException here, including one for an HTTP error status, reaches the
                // resend path, so the POST can be sent twice.
                using (WebResponse _Response = _HttpWebRequest.GetResponse())
                {
                    using (StreamReader _Stream = new StreamReader(_Response.GetResponseStream()))
                    {
                        //Leemos la respuesta
                        string _Response_Json = _Stream.ReadToEnd().Trim();

                        ServerAddWifi _RESPONSE = new ServerAddWifi();
                        _RESPONSE = JsonConvert.DeserializeObject<ServerAddWifi>(_Response_Json);

                        // Replaces Data with the parsed object; a JSON null Remote_Data is
                        // returned as null.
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
                    // Fresh request on re-entry; with the flag set, the nested call returns its
                    // own result without another resend.
                    return add(Bearer, Id_Home, ssid, bssid, device_id);
                }

                #endregion

                #region CONNECT ERROR

                if (ex.Status == WebExceptionStatus.ConnectFailure)
                {

                    // Changes the object already in Data, which may be one this instance returned
                    // earlier.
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
        /// Defaults to true, so a reply whose Remote_Data lacks Ack counts as success.
        /// </summary>
        public Boolean Ack = true;
        public Error Error = null;
    }

    public class ServerAddWifi
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }

    public class JAddWifi
    {
        /// <summary>
        /// Null on unparseable or empty input; input lacking Remote_Data gives the default instance
        /// with Ack true.
        /// </summary>
        public Remote_Data unzip(string JSON)
        {
            try
            {
                ServerAddWifi _ServerAddWifi = new ServerAddWifi();
                _ServerAddWifi = JsonConvert.DeserializeObject<ServerAddWifi>(JSON);

                return _ServerAddWifi.Remote_Data;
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
