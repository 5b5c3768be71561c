/*
 * Sends a new push token, together with the one it replaces, to the server. It then stores the new
 * token, the app version code and hardware info in the local notification row for the current
 * user. Version and hardware info come from the application context when one is passed, and from
 * the primary activity otherwise. The result is true only when the server acknowledges and the
 * local insert or update succeeds.
 */
using System;
using CyviZa.Notifications.Refresh;
using Bralalia.Principal.Utils;
using Core.Environment;
using Modelo.Notifications;

namespace Bralalia.Linkers.Notifications.Refresh
{
    public static class LinkerRefreshNotification
    {

        /// <param name="activity">El activity primario</param>
        /// <param name="appContext">Si application context esta contestado significa que ha sido llamado en el evento OnNewtokenEvent sin el activity primario</param>
        public static Boolean refreshDo(String Device_Token, String Old_Token, String System, Android.App.Activity activity, Android.Content.Context appContext=null)
        {
            try
            {
                Remote_Data Data = null;
                MyDeviceInfo ClaseUtils = null;

                int VersionCode = 0;
                String env = "";

                // A non-null appContext takes precedence and its version is read with the
                // context-based call; the activity is then not used.
                if (appContext != null)
                {
                    ClaseUtils = new MyDeviceInfo(appContext);
                    VersionCode = ClaseUtils.GetIntAppVersionInfoWithContext();
                    env = ClaseUtils.GetHardwareInfo();
                }
                else
                {
                    ClaseUtils = new MyDeviceInfo(activity);
                    VersionCode = ClaseUtils.GetIntAppVersionInfo();
                    env = ClaseUtils.GetHardwareInfo();
                }

                using (clsRefreshNotification Conn = new clsRefreshNotification())
                {
                    // Builds newer than UmbralVersion send their version code and hardware info;
                    // older ones send 0 and null. For example, version 20 against threshold 25
                    // sends 0.
                    if (VersionCode > ClaseUtils.UmbralVersion)
                    {
                        Data = Conn.refreshDo(clsEnvironment.Id, clsEnvironment.Pin, Device_Token, Old_Token, System, VersionCode, env);
                    }
                    else
                    {
                        Data = Conn.refreshDo(clsEnvironment.Id, clsEnvironment.Pin, Device_Token, Old_Token, System, 0, null);
                    }

                    if (Data != null)
                    {
                        if (Data.Ack)
                        {
                            // Upsert on the user id: an existing row has all its properties
                            // replaced, otherwise a row is inserted.
                            if (NotificationDatabase.GetDatabase().Exist(clsEnvironment.Id))
                            {
                                var table = new NotificationTable();
                                table.Id_User = clsEnvironment.Id;
                                // Only the new token is stored locally; Old_Token goes to the
                                // server and nowhere else.
                                table.Device_Token = Device_Token;
                                // The real VersionCode and env are saved even when the server was
                                // sent 0 and null.
                                table.Version = VersionCode;
                                table.Env = env;

                                if (NotificationDatabase.GetDatabase().ActualizarAllProperties(table))
                                {
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }

                            }
                            else
                            {
                                var table = new NotificationTable();
                                table.Id_User = clsEnvironment.Id;
                                table.Device_Token = Device_Token;
                                table.Version = VersionCode;
                                table.Env = env;

                                if (NotificationDatabase.GetDatabase().Insertar(table))
                                {
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            // A refused Ack or a null reply leaves the local row untouched.
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch
            {
                // Exceptions, including database errors after a successful server call, become
                // false with no error text.
                return false;
            }
        }
    }
}
