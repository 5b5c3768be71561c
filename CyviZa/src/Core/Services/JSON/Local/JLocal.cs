/*
 * Builds the JSON for a local operation as an object with Op and Arguments fields. Only the
 * operation data is serialized, never the envelope around it. One overload sends the integer code
 * as it is; the other hides the code inside the session id.
 */
using Newtonsoft.Json;
using System;

namespace Core.Services.JSON.Local
{
    public class JLocal
    {
        public string zip(int op, string Args, string Idl_Session)
        {
            var RReq = new LocalRequestIfjj();
            var OpData = new Operation_Data_Ifjj();

            Random r = new Random();
            // Next(1, 9) gives a value from 1 to 8, so the session id must be at least 8
            // characters long or Substring throws. Example: session ABCDEFGHIJ, op 5 and pos 3
            // give 3ABC5DEFGHIJ, where the leading digit is pos.
            int pos = r.Next(1, 9);
            string str = Idl_Session;
            string str1 = str.Substring(0, pos);
            string str2 = str.Substring(pos, str.Length - pos);

            str = Convert.ToString(pos) + str1 + Convert.ToString(op) + str2;

            OpData.Op = str;
            OpData.Arguments = Args;
            RReq.Operation_Data = OpData;
            RReq.Device_Data = null;

            string serialize = JsonConvert.SerializeObject(OpData);
            return serialize;
        }

        /// <summary>
        /// Plain form: Op stays an integer, as in {"Op":2,"Arguments":"x"}.
        /// </summary>
        public string zip(int op, string Args)
        {
            var RReq = new LocalRequest();
            var OpData = new Operation_Data();
            OpData.Op = op;
            OpData.Arguments = Args;
            RReq.Operation_Data = OpData;
            RReq.Device_Data = null;

            string serialize = JsonConvert.SerializeObject(OpData);
            return serialize;
        }
    }
}
