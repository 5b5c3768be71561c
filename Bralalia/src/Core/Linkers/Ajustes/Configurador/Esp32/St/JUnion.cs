/*
 * Serializes a home token into JSON for the Esp32 exchange and reads the Ack flag from the first
 * line of the reply. Both methods fall back on failure: zip gives null and unzip gives false.
 */
using System.Net.Sockets;
using Newtonsoft.Json;


namespace Core.Linkers.Ajustes.Configurador.Esp32.St
{
    public class JUnion
    {
        public string zip(string HomeToken)
        {
            try
            {
                AppRequest Req = new AppRequest
                {
                    HomeToken = HomeToken
                };

                return JsonConvert.SerializeObject(Req);
            }
            catch
            {
                return null;
            }
        }

        public bool unzip(string[] DataClient)
        {
            try
            {
                // Only the first element is parsed; a missing element or invalid JSON ends in the
                // catch and gives false.
                BlickResp BlickResponse = JsonConvert.DeserializeObject<BlickResp>(DataClient[0]);

                return BlickResponse.Device_Data.Ack;
            }
            catch
            {
                return false;
            }
        }
    }
}
