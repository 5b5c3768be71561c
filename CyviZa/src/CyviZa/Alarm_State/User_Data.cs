/*
 * User identifier for alarm-state requests, default 0.
 */
using System;

namespace CyviZa.Alarm_State
{
    public class User_Data
    {
        public Int32 Id_User = 0;
    }
}
