/*
 * Alarm-state payload: an alarm identifier with a list of entries, each wrapping one Alarm with
 * its type code and Umbral value.
 */
using System;

namespace CyviZa.Alarm_State
{
    //----------------------------------------------------------
    public class Alarm
    {
        public Int32 Type_Alarm = 0;
        public Int32 Umbral = 0;
    }
    //---------------------------------------
    public class Alarms
    {
        public Alarm Alarm = null;
    }
    //---------------------------------------
    public class Alarm_Data
    {
        public Int32 Id_Alarm   = 0;
        public Alarms [] Alarms = null;
    }
}
