/*
 * State reply: request id, boolean state, date string and acknowledgement.
 */
namespace Core.Services.JSON.Remote.State.Areas
{
    public class Remote_Data_Resp
    {
        public string Id_Request;
        public bool State;
        public string Date;
        public bool Ack;
    }
}
