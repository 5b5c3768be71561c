/*
 * Request body pairing preset user data with the operation code.
 */
namespace CyviZa.Alarm_Scan.User
{
    public class RequestAlarmScan
    {
        public User_Data User_Data = new User_Data();
        public Operation_Data Operation_Data = new Operation_Data();
    }
}
