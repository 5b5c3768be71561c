/*
 * Schedules and cancels the wake-up broadcast that drives AlarmReceiver through the Android
 * AlarmManager. Both methods build the same PendingIntent (same receiver, request code 0), which
 * lets deleteAlarm match and cancel what initAlarm set.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;

namespace Bralalia.Linkers.Alarmas
{
    public static class LinkerAlarmManager
    {
        public static Activity _Context;

        public static Boolean initAlarm(Activity _context, Int32 time)
        {
            try
            {
                var alarmIntent = new Intent(_context, typeof(AlarmReceiver));
                var pending = PendingIntent.GetBroadcast(_context, 0, alarmIntent, 0);
                var alarms = (AlarmManager)_context.GetSystemService(Context.AlarmService);

                // Before API 23, a repeating inexact alarm starts time seconds from now and recurs
                // every 37000 ms; for example, time 10 first fires at now + 10000 ms. From API 23
                // on, a single exact alarm fires 30 s from now even in Doze, and time is ignored.
                if ((int)Build.VERSION.SdkInt < 23)
                {
                    alarms.SetInexactRepeating(AlarmType.RtcWakeup,
                            Java.Lang.JavaSystem.CurrentTimeMillis() + (time * (1000)),
                            37000, pending);
                }
                else
                {
                    alarms.SetExactAndAllowWhileIdle(AlarmType.RtcWakeup,
                           Java.Lang.JavaSystem.CurrentTimeMillis() + (1000 * 30), pending);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        public static Boolean deleteAlarm(Activity _context)
        {
            try
            {
                var ser = new Intent(_context, typeof(AlarmReceiver));

                var pintent = PendingIntent.GetBroadcast(_context, 0, ser, 0);
                var alarm = (AlarmManager)_context.GetSystemService(Context.AlarmService);

                alarm.Cancel(pintent);

                pintent.Cancel();

                return true;

            }
            catch
            {
                return false;
            }

        }
    }
}
