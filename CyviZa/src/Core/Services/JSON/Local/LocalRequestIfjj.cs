/*
 * Envelope like LocalRequest, but its operation data holds a string Op.
 */
namespace Core.Services.JSON.Local
{
    public class LocalRequestIfjj
    {
        public Operation_Data_Ifjj Operation_Data = new Operation_Data_Ifjj();
        public Device_Data Device_Data = new Device_Data();
    }
}
