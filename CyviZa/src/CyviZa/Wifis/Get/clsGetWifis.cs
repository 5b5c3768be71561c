/*
 * Fetches the Wi-Fi networks stored for a home from the remote service with an authenticated GET
 * and returns them, with an acknowledgement, as Remote_Data. get builds the request from
 * clsEnvironment values, parses the reply through ServerGetWifis and keeps the result in the
 * public Data field. One resend follows the first WebException on an instance; after that a
 * connection failure returns Data with its list cleared and an error set, and other failures
 * return null. JGetWifis parses the same reply shape but reports only its Ack.
 */
using Core.Environment;
using System;
using System.IO;
using System.Net;
using Newtonsoft.Json;

namespace CyviZa.Wifis.Get
{
    public class clsGetWifis : IDisposable
    {
        /// <summary>
        /// Set on the first WebException and never cleared, so later failures on this instance are
        /// not resent.
        /// </summary>
        bool Reafirmation = false;
        public Remote_Data Data = new Remote_Data();

        public Remote_Data get(string Bearer, int Id_Home)
        {
            try
            {

                // Id_Home 5 gives /hope/{Version}/homes/5/wifis on the configured port.
                string url = "https://api.service.example:" + clsEnvironment.Port + 
                    "/hope/" + clsEnvironment.Version +"/homes/" + Id_Home.ToString()+ "/wifis";

                HttpWebRequest _HttpWebRequest = WebRequest.Create(url) as HttpWebRequest;

                ServicePointManager.DefaultConnectionLimit = 20;

                _HttpWebRequest.Method = "GET";
                _HttpWebRequest.Timeout = 6000;
                _HttpWebRequest.KeepAlive = false;
                _HttpWebRequest.Proxy = null;
                _HttpWebRequest.ReadWriteTimeout = 9000;
                _HttpWebRequest.PreAuthenticate = true;
                _HttpWebRequest.Headers.Add("Authorization", "Bearer " + Bearer);

                #region ERRORES DE CONEXIÓN

                using (WebResponse _Response = _HttpWebRequest.GetResponse())
                {
                    using (StreamReader _Stream = new StreamReader(_Response.GetResponseStream()))
                    {
                        //Leemos la respuesta
                        string _Response_Json = _Stream.ReadToEnd().Trim();

                        ServerGetWifis _RESPONSE = new ServerGetWifis();
                        _RESPONSE = JsonConvert.DeserializeObject<ServerGetWifis>(_Response_Json);

                        // Wifi_Data is null when the reply carries no list, since the field starts
                        // as null.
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
                    // Rebuilds and resends; the nested call, with the flag set, returns its own
                    // result.
                    return get(Bearer,Id_Home);
                }

                #endregion

                #region CONNECT ERROR

                if (ex.Status == WebExceptionStatus.ConnectFailure)
                {
                    // Clears any list left from an earlier successful call so it is not returned
                    // alongside the error.
                    Data.Wifi_Data = null;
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
       /// Null until a reply supplies a list; an empty JSON array gives an empty array.
       /// </summary>
       public Wifi_Data[] Wifi_Data = null;

       /// <summary>
       /// Defaults to true, so a reply lacking Ack reads as success.
       /// </summary>
       public Boolean Ack = true;
       public Error Error = null;
    }

    public class Wifi_Data
    {
        public string DeviceId;
        public string Bssid;
        public string Ssid;
    }

    public class ServerGetWifis
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }

    public class JGetWifis
    {
        /// <summary>
        /// Yields false when parsing throws, including on empty or JSON null input; a reply without
        /// Remote_Data yields the default Ack, true.
        /// </summary>
        public Boolean unzip(string JSON)
        {
            try
            {
                ServerGetWifis _ServerGetWifis = new ServerGetWifis();
                _ServerGetWifis = JsonConvert.DeserializeObject<ServerGetWifis>(JSON);

                return _ServerGetWifis.Remote_Data.Ack;
            }
            catch
            {
                #region GENERAL CATCH

                return false;

                #endregion
            }
        }
    }
}
