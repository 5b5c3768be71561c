/*
 * Alarm-state reply: alarm data, acknowledgment defaulting to true, and optional error.
 */
using System;

namespace CyviZa.Alarm_State
{
    public class Remote_Data
    {
        public Alarm_Data Alarm_Data = null;
        public Boolean Ack = true;
        public Error Error = null;
    }
}
