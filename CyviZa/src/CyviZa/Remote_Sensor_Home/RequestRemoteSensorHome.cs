/*
 * Request shape with Home_Data and Operation_Data parts, both created non-null.
 */
namespace CyviZa.Remote_Sensor_Home
{
    public class RequestRemoteSensorHome
    {
        public Home_Data Home_Data = new Home_Data();
        public Operation_Data Operation_Data = new Operation_Data();
    }
}
