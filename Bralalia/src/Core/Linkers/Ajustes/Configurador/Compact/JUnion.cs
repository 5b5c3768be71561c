/*
 * Builds the JSON request from a home id and two tokens, then reads the device's acknowledgement
 * from the first line of its reply.
 */
using System;
using Newtonsoft.Json;

namespace Core.Linkers.Ajustes.Configurador.Compact
{
    public class JUnion
    {

        public string zip(int Id_Home, string HomeToken, string HexaToken)
        {
            try
            {
                AppRequest Req = new AppRequest();
                Req.User_Data.Id_Home = Id_Home;
                Req.User_Data.HomeToken = HomeToken;
                Req.User_Data.HexaToken = HexaToken;

                return JsonConvert.SerializeObject(Req);
            }
            catch
            {
                // If serialization throws, the result is null.
                return null;
            }
        }

        public bool unzip(string[] DataClient)
        {
            try
            {
                // Only the first line is parsed; a null or empty array, invalid JSON or a null
                // body ends in the catch below and gives false.
                BlickResp BlickResponse = JsonConvert.DeserializeObject<BlickResp>(DataClient[0]);

                return BlickResponse.Device_Data.Ack;
            }
            catch (Exception e)
            {
                return false;
            }
        }

    }
}
