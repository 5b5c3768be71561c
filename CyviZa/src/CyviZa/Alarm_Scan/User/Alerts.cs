/*
 * Array element wrapping a single Alert, preset to an empty instance.
 */
namespace CyviZa.Alarm_Scan.User
{
    public class Alerts
    {
        public Alert Alert = new Alert();
    }
}
