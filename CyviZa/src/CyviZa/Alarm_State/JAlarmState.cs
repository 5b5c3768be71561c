/*
 * Converts alarm-state messages to and from JSON with Newtonsoft. zip builds the request body for
 * a user, and unzip keeps only the acknowledgment flag from a reply.
 */
using System;
using Newtonsoft.Json;

namespace CyviZa.Alarm_State
{
    //----------------------------------------------------------
    public class JAlarmState
    {
        //---------------------------------------
        public string zip(int Id_User)
        {
            // For Id_User 7 this yields {"User_Data":{"Id_User":7},"Operation_Data":{"Op":803}},
            // with Op left at its default.
            RequestAlarmState Req = new RequestAlarmState();
            //-----------------------------------
            Req.User_Data.Id_User = Id_User;
            //-----------------------------------
            return JsonConvert.SerializeObject(Req);
            //-----------------------------------
        }
        //---------------------------------------
        public Boolean unzip(String JSON)
        {
            // An absent Remote_Data or Ack keeps the default true, so {} gives true. Malformed
            // JSON or a null Remote_Data throws into the catch and gives false.
            try
            {
                ServerAlarmState Srv = new ServerAlarmState();
                //-----------------------------------
                Srv = JsonConvert.DeserializeObject<ServerAlarmState>(JSON);
                //-----------------------------------
                return Srv.Remote_Data.Ack;
            }
            catch { return false; }
        }
        //---------------------------------------
    }
}
