/*
 * Turns an actuator command into JSON, and reads the first response string back into a
 * RequestTable that carries only the acknowledgement. For example, zip("W1", 2) gives
 * {"Operation_Data":{"Op":2},"Remote_Data":{"Id_Window":"W1"}}.
 */
using Core.Services.JSON.Remote.Actuator.Areas;
using Core.Services.JSON.Remote.Actuator.Data;
using Modelo.Request;
using Newtonsoft.Json;

namespace Core.Services.JSON.Remote.Actuator
{
    internal class JARemote
    {
        public Remote_Data_Resp RDataResp;

        public string zip(string Id_Window, int Op)
        {
            var RReq = new RemoteRequest();
            RReq.Operation_Data.Op = Op;
            RReq.Remote_Data.Id_Window = Id_Window;

            return JsonConvert.SerializeObject(RReq);
        }

        /// <summary>
        /// Only DataClient[0] is read. A null or empty array, malformed JSON or a missing
        /// Remote_Data object all fall into the catch and return null.
        /// </summary>
        public RequestTable unzip(string[] DataClient)
        {
            try
            {
                var RResp = new RespRequest();
                RResp = JsonConvert.DeserializeObject<RespRequest>(DataClient[0]);
                var ReqTable = new RequestTable();

                ReqTable.Requests = null;
                ReqTable.Ack = RResp.Remote_Data.Ack;

                return ReqTable;
            }
            catch
            {
                return null;
            }
        }
    }
}
