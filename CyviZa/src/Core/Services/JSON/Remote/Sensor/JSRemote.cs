/*
 * Sends sensor queries as JSON, built the same way as the actuator requests. The first response
 * string is copied field by field into a RequestTable: window, operation, value, date, time and
 * acknowledgement.
 */
using Core.Services.JSON.Remote.Sensor.Data;
using Modelo.Request;
using Newtonsoft.Json;
using Core.Services.JSON.Remote.Sensor.Areas;

namespace Core.Services.JSON.Remote.Sensor
{
    internal class JSRemote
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
        /// Entries after DataClient[0] are ignored. The copy does not check Ack, so a reply with
        /// Ack false still returns a filled table.
        /// </summary>
        public RequestTable unzip(string[] DataClient)
        {
            try
            {
                var RResp = new RespRequest();
                RResp = JsonConvert.DeserializeObject<RespRequest>(DataClient[0]);
                var ReqTable = new RequestTable();

                ReqTable.Id_Window = RResp.Remote_Data.Id_Window;
                ReqTable.Op = RResp.Remote_Data.Op;
                ReqTable.Value = RResp.Remote_Data.Value;
                ReqTable.Date = RResp.Remote_Data.Date;
                ReqTable.Time = RResp.Remote_Data.Time;
                ReqTable.Ack = RResp.Remote_Data.Ack;

                return ReqTable;
            }
            catch
            {
                // A null or empty array, bad JSON or a reply without Remote_Data all end here as
                // null, so callers must check the result.
                return null;
            }
        }
    }
}
