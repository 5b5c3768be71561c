/*
 * Serializes a state query that pairs a request id with an operation code. It maps the first
 * response string onto a StateTable holding the request id, the state, the date and the
 * acknowledgement.
 */
using Core.Services.JSON.Remote.State.Data;
using Modelo.Request;
using Newtonsoft.Json;

namespace Core.Services.JSON.Remote.State
{
    internal class JState
    {
        public string zip(string Id_Request, int Op)
        {
            var RReq = new RemoteRequest();
            RReq.Operation_Data.Op = Op;
            RReq.Remote_Data.Id_Request = Id_Request;

            return JsonConvert.SerializeObject(RReq);
        }

        /// <summary>
        /// Only DataClient[0] is parsed. The Ack value is copied as it is, not checked.
        /// </summary>
        public StateTable unzip(string[] DataClient)
        {
            try
            {
                var RResp = new RespRequest();
                RResp = JsonConvert.DeserializeObject<RespRequest>(DataClient[0]);
                var ReqTable = new StateTable();

                ReqTable.Id_Request = RResp.Remote_Data.Id_Request;
                ReqTable.State = RResp.Remote_Data.State;
                ReqTable.Date = RResp.Remote_Data.Date;
                ReqTable.Ack = RResp.Remote_Data.Ack;

                return ReqTable;
            }
            catch
            {
                // An empty or null array, malformed JSON or a missing Remote_Data object all
                // return null here.
                return null;
            }
        }
    }
}
