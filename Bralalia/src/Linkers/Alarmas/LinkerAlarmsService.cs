/*
 * Repeats alarm notifications for one home for as long as a local alarm row exists for it. Each
 * pass, isActive walks the alert list, resolves each alert's window from the local window table
 * and fires a notification for it, then rechecks the alarm table. It blocks the calling thread
 * until the row is gone. A static InRun flag, shared by all instances, keeps a second call from
 * starting another loop.
 */
using System;
using System.Threading;
using CyviZa.Alarm_Scan.User;
using Core.Environment;
using Modelo.Ventanas;
using static Android.Graphics.Color;

namespace Bralalia.Linkers.Alarmas
{
    public class LinkerAlarmsService
    {
        private Int32 HomeJob;
        private Int32 Id_Usuario;
        private String PackageName;
        private Android.Content.Context Ctx;
        private Boolean Alert_Do;
        /// <summary>
        /// Static, so it guards across every instance; it is reset on normal exit and on exception
        /// so a later call can start again.
        /// </summary>
        private static Boolean InRun = false;

        public LinkerAlarmsService(Int32 Id_Home, String packagename, Android.Content.Context ctx)
        {
            HomeJob = Id_Home;
            Id_Usuario = clsEnvironment.Id;
            PackageName = packagename;
            Ctx = ctx;
        }

        public void init(Alerts[] ListAlerts)
        {
            try
            {
                isActive(ListAlerts);
            }
            catch (Exception)
            {
                Thread.Sleep(1000);
            }
        }

        public Boolean isActive(CyviZa.Alarm_Scan.User.Alerts[] ListAlerts)
        {
            try
            {
                if (!InRun)
                {
                    InRun = true;
                    clsNotification Notification = new clsNotification(PackageName, Ctx);
                    while (Modelo.Alarmas.AlarmaDatabase.GetDatabase().Exist(HomeJob))
                    {
                        Alert_Do = true;

                        foreach (var data in ListAlerts)
                        {
                            Alert Data_Alert = new Alert();
                            Data_Alert.Id_Window = data.Alert.Id_Window;
                            Data_Alert.Type_Alarm = data.Alert.Type_Alarm;

                            VentanaTable ventana = VentanaDatabase.GetDatabase().Get(Data_Alert.Id_Window);

                            // Alerts whose window is not in the local table are skipped without a
                            // pause. Each notified alert adds a 3 s wait, so two known windows
                            // make a pass last about 6 s.
                            if (ventana != null)
                            {
                                clsNotification Notify = new clsNotification(new MsgNotification(ventana, Data_Alert), 
                                                                             PackageName, ventana, Ctx, Data_Alert);

                                Notify.alarmDo();
                                Thread.Sleep(3000);
                            }
                        }
                    }
                    InRun = false;
                    return true;
                }
                else
                {
                    // A loop already running returns true at once rather than an error.
                    return true;
                }
            }
            catch
            {
                InRun = false;
                return false;
            }
        }
    }
}
