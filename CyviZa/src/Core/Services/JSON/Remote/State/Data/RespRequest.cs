/*
 * Wrapper for a state response. Remote_Data stays null when the JSON has no such object.
 */
using Core.Services.JSON.Remote.State.Areas;

namespace Core.Services.JSON.Remote.State.Data
{
    public class RespRequest
    {
        public Remote_Data_Resp Remote_Data;
    }
}
