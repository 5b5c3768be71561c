using System.Net.Sockets;
using Core.Connection.P_802_11.Free.v1;
using Core.Connection.P_802_11.Free.v2;
using Core.Linkers.Ajustes.Configurador.Esp32;
using Newtonsoft.Json;

namespace Core.Linkers.Ajustes.Configurador.Esp32
{
    /// <summary>
    /// Builds the JSON request that sends the access-point details and the home token to a device.
    /// </summary>
    public class JUnionAP
    {
        public JUnionAP()
        {
        }

        /// <summary>
        /// Returns null instead of throwing if serialization fails, so callers must check the
        /// result before sending.
        /// </summary>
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
