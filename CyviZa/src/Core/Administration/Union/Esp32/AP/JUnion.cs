/*
 * Serializes the home token, Ssid and Psk into one JSON object through AppRequestAP, using the
 * field names as keys. zip returns null if serialization throws.
 */
using System.Net.Sockets;
using Newtonsoft.Json;

namespace Core.Administration.Union.Esp32.AP
{
    public class JUnion
    {
        public JUnion()
        {
        }

        public string zip(string home_token, string ssid, string psk)
        {
            try
            {
                AppRequestAP Req = new AppRequestAP
                {
                    Ssid = ssid,
                    Psk = psk,
                    HomeToken = home_token
                };

                return JsonConvert.SerializeObject(Req);
            }
            catch
            {
                return null;
            }
        }
    }
}
