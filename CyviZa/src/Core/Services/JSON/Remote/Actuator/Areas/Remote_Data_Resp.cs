/*
 * Request id and acknowledgement returned for an actuator request.
 */
namespace Core.Services.JSON.Remote.Actuator.Areas
{
    public class Remote_Data_Resp
    {
        public string Id_Request;
        public bool Ack;
    }
}
