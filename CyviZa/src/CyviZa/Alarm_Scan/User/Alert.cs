/*
 * One alert entry: an alarm type code and a window identifier.
 */
using System;

namespace CyviZa.Alarm_Scan.User
{
    public class Alert
    {
        public Int32 Type_Alarm;
        public String Id_Window;
    }
}
