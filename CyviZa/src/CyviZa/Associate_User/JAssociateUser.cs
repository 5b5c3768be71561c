/*
 * Turns association requests and replies into and out of JSON. zip nests the user id and user name
 * under User_Data and the invitation under Invitation_Data. unzip returns the whole Remote_Data,
 * so callers can read both Ack and Error.
 */
using System;
using Newtonsoft.Json;

namespace CyviZa.Associate_User
{
    //----------------------------------------------------------
    public class JAssociateUser
    {
        //---------------------------------------
        public string zip(int Id_User,
                          string User,
                          string Invitation)
        {
            // A null User or Invitation is serialized as JSON null, not left out of the output.
            RequestAssociateUser Req = new RequestAssociateUser();
            //-----------------------------------
            Req.User_Data.Id_User = Id_User;
            Req.User_Data.User = User;
            Req.Invitation_Data.Invitation = Invitation;
            //-----------------------------------
            return JsonConvert.SerializeObject(Req);
            //-----------------------------------
        }
        //---------------------------------------
        public Remote_Data unzip(String JSON)
        {
            // A missing Remote_Data keeps the default instance with Ack true. Null, empty or
            // malformed input ends in the catch and returns null.
            try
            {
                ServerAssociateUser Srv = new ServerAssociateUser();
                //-----------------------------------
                Srv = JsonConvert.DeserializeObject<ServerAssociateUser>(JSON);
                //-----------------------------------
                return Srv.Remote_Data;
            }
            catch { return null; }
        }
        //---------------------------------------
    }
}
