/*
 * Serializes an operation code with Newtonsoft.Json into an object that has only an Op field. For
 * example, op 3 gives {"Op":3}.
 */
using Newtonsoft.Json;

namespace Core.Services.JSON.Local.Esp32.Free
{
    public class JLocal
    {
        public string zip(int op)
        {
            var RReq = new LocalRequest();
            RReq.Op = op;

            string serialize = JsonConvert.SerializeObject(RReq);
            return serialize;
        }
    }
}
