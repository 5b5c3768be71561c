/*
 * Converts alarm-scan messages to and from JSON with Newtonsoft. zip builds the request body for a
 * user, and unzip reads only the acknowledgment flag from a server reply.
 */
using System;
using Newtonsoft.Json;

namespace CyviZa.Alarm_Scan.User
{
    //----------------------------------------------------------
    public class JAlarmScan
    {
        //---------------------------------------
        public string zip(int Id_User)
        {
            // For Id_User 5 this serializes as
            // {"User_Data":{"Id_User":5},"Operation_Data":{"Op":803}}, since Op keeps its default.
            RequestAlarmScan Req = new RequestAlarmScan();
            //-----------------------------------
            Req.User_Data.Id_User = Id_User;
            //-----------------------------------
            return JsonConvert.SerializeObject(Req);
            //-----------------------------------
        }
        //---------------------------------------
        public Boolean unzip(String JSON)
        {
            // A missing Remote_Data or Ack keeps the default true, so {} yields true. Malformed
            // input or an explicit null Remote_Data ends in the catch and yields false.
            try
            {
                ServerAlarmScan Srv = new ServerAlarmScan();
                //-----------------------------------
                Srv = JsonConvert.DeserializeObject<ServerAlarmScan>(JSON);
                //-----------------------------------
                return Srv.Remote_Data.Ack;
            }
            catch { return false; }
        }
        //---------------------------------------
    }
}
