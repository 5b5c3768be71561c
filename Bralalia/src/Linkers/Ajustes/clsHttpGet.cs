using System;
using System.IO;
using System.Net;
using System.Text;

namespace Pulse.Core.Communication
{
    /// <summary>
    /// Sends the Wi-Fi settings to the configuration page of a Compact device on its access point,
    /// by GET (settings in the URL) or by POST (settings as a form).
    /// </summary>
    public class clsHttpGet
    {
        private Uri URL = null;

        /// <summary>
        /// Keeps the page address; false when it is not an address.
        /// </summary>
        public Boolean loadURL(String url)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out URL);
        }

        /// <summary>
        /// True when the device answers the loaded address with a success status.
        /// </summary>
        public Boolean sendGet()
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(URL);
                request.Method = "GET";
                request.Timeout = 6000;
                request.ReadWriteTimeout = 9000;
                request.KeepAlive = false;
                request.Proxy = null;

                using (WebResponse response = request.GetResponse())
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Posts the same form fields that the GET variant puts in the URL.
        /// </summary>
        public Boolean sendPost(String Ssid, String Psk)
        {
            try
            {
                byte[] Body = Encoding.UTF8.GetBytes("KEY=PULSE&SSID=" + Uri.EscapeDataString(Ssid ?? String.Empty) + "&PWD=" + Uri.EscapeDataString(Psk ?? String.Empty) + "&IP=&MASK=&GW=&DNS=&Dhcp=1&IbssAuth=0&Auth=2&Mode=1&confirm=GO%21");

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(URL);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = Body.Length;
                request.Timeout = 6000;
                request.ReadWriteTimeout = 9000;
                request.KeepAlive = false;
                request.Proxy = null;

                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(Body, 0, Body.Length);
                }

                using (WebResponse response = request.GetResponse())
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
