/*
 * Reply payload: alert list, acknowledgment defaulting to true, and optional error.
 */
using System;

namespace CyviZa.Alarm_Scan.User
{
    public class Remote_Data
    {
        public Alerts[] Alerts = null;
        public Boolean Ack = true;
        public Error Error = null;
    }
}
