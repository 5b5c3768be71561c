/*
 * Wrapper for an actuator response. Remote_Data stays null when the JSON has no such object.
 */
using Core.Services.JSON.Remote.Actuator.Areas;

namespace Core.Services.JSON.Remote.Actuator.Data
{
    public class RespRequest
    {
        public Remote_Data_Resp Remote_Data;
    }
}
