/*
 * Outgoing actuator envelope. Both parts are created up front, so callers can set their fields
 * directly.
 */
using Core.Services.JSON.Remote.Actuator.Areas;

namespace Core.Services.JSON.Remote.Actuator.Data
{
    public class RemoteRequest
    {
        public Operation_Data Operation_Data = new Operation_Data();
        public Remote_Data Remote_Data = new Remote_Data();
    }
}
