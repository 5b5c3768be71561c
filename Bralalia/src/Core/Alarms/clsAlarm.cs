using System;
using Bralalia.Linkers.Alarmas;
using Core.Environment;
using CyviZa.Alarm_Scan.User;

namespace Core.Alarms
{
    /// <summary>
    /// Alarm of a home on the server: scan of its alerts, and switching it on and off for the
    /// current home.
    /// </summary>
    public class clsAlarm
    {
        /// <summary>
        /// Message of the last failed activation; null means the caller uses its generic one.
        /// </summary>
        public String Error_Message = null;

        /// <summary>
        /// Alerts of the home, or null when the scan failed or there is nothing to report.
        /// </summary>
        public Alerts[] scanAlarm(Int32 Id_Home, Int32 Id_User, String Pin)
        {
            Remote_Data Data = AlarmScan.scanDo(Id_User, Pin, Id_Home);

            if (Data == null || !Data.Ack || Data.Alerts == null || Data.Alerts.Length == 0)
                return null;

            return Data.Alerts;
        }

        /// <summary>
        /// Sends alarm-on to the whole current home, then reloads the alarm state into the local
        /// database (LinkerAlarmState), where the alert scan (AlarmService) finds the home.
        /// </summary>
        public Boolean Activation()
        {
            Error_Message = null;

            using (Core.Services.AlarmOn On = new Core.Services.AlarmOn(clsEnvironment.Home, 0, null, 0))
            {
                if (!On.run())
                    return false;
            }

            LinkerAlarmState.alarmStateDo();
            return true;
        }

        /// <summary>
        /// Sends alarm-off to the whole current home, then reloads the alarm state, which removes
        /// the local alarm row and so ends the alert loop.
        /// </summary>
        public Boolean DeActivation()
        {
            using (Core.Services.AlarmOff Off = new Core.Services.AlarmOff(clsEnvironment.Home, 0, null))
            {
                if (!Off.run())
                    return false;
            }

            LinkerAlarmState.alarmStateDo();
            return true;
        }
    }
}
