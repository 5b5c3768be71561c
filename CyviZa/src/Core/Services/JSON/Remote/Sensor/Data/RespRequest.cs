/*
 * Wrapper for a sensor response. Remote_Data stays null when the JSON has no such object.
 */
using Core.Services.JSON.Remote.Sensor.Areas;

namespace Core.Services.JSON.Remote.Sensor.Data
{
    public class RespRequest
    {
        public Remote_Data_Resp Remote_Data;
    }
}
