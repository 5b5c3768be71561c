/*
 * Parses a temporary-token reply with Token, Ack and Error at the top level, not nested under
 * Remote_Data as getToken reads them. Malformed or null input yields null.
 */
using System;
using Newtonsoft.Json;

namespace CyviZa.Temporally_Token
{
    //----------------------------------------------------------
    public class JTToken
    {
        //---------------------------------------
        public Remote_Data unzip(String JSON)
        {
            try
            {
                Remote_Data Srv = new Remote_Data();
                //-----------------------------------
                Srv = JsonConvert.DeserializeObject<Remote_Data>(JSON);
                //-----------------------------------
                return Srv;
            }
            catch { return null; }
        }
        //---------------------------------------
    }
}
