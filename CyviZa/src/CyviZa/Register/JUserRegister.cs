/*
 * Extracts the new user id from a registration reply. ServerRegister starts with Remote_Data null,
 * so a reply lacking it throws and returns 0, as malformed input does.
 */
using System;
using Newtonsoft.Json;

namespace CyviZa.Register
{
    public class JUserRegister
    {
        //---------------------------------------
        public Int32 unzip(String JSON)
        {
            try
            {
                ServerRegister Srv = new ServerRegister();
                //-----------------------------------
                Srv = JsonConvert.DeserializeObject<ServerRegister>(JSON);
                //-----------------------------------
                return Srv.Remote_Data.Id_User;
            }
            catch { return 0; }
        }
        //---------------------------------------
    }
}
