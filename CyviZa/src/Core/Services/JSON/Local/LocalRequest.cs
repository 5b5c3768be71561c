/*
 * Request envelope that pairs integer operation data with device data; both parts are created
 * non-null.
 */
namespace Core.Services.JSON.Local
{
    public class LocalRequest
    {
        public Operation_Data Operation_Data = new Operation_Data();
        public Device_Data Device_Data = new Device_Data();
    }
}
