/*
 * Registers a push token with the server for the current user. Once the server acknowledges, it
 * saves the token with the app version code and hardware info in the local notification row. It
 * follows the same flow as the refresh path in LinkerRefreshNotification but sends no previous
 * token. The boolean result covers both the server Ack and the local write; no error text is kept.
 */
using System;
using CyviZa.Notifications.Register;
using Bralalia.Principal.Utils;
using Core.Environment;
using Modelo.Notifications;

namespace Bralalia.Linkers.Notifications.Register
{
    public static class LinkerRegisterNotification
    {
        /// <param name="activity">El activity primario</param>
        /// <param name="appContext">Si application context esta contestado significa que ha sido llamado en el evento OnNewtokenEvent sin el activity primario</param>
        public static Boolean registerDo(String Device_Token, String System, Android.App.Activity activity, Android.Content.Context appContext=null)
        {
            try
            {
                MyDeviceInfo ClaseUtils = null;
                Remote_Data Data = null;

                int VersionCode = 0;
                String env = "";

                // appContext wins whenever it is non-null; otherwise activity must be usable,
                // since MyDeviceInfo is built from it.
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

                using(clsRegisterNotification Conn = new clsRegisterNotification())
                {
                    // The version gate decides what the server learns: above UmbralVersion it gets
                    // the real version and hardware info, otherwise 0 and null. For example,
                    // version 26 with threshold 25 sends 26.
                    if(VersionCode > ClaseUtils.UmbralVersion)
                    {
                        Data = Conn.registerDo(clsEnvironment.Id, clsEnvironment.Pin, Device_Token, System, VersionCode, env);                        
                    }
                    else
                    {
                        Data = Conn.registerDo(clsEnvironment.Id, clsEnvironment.Pin, Device_Token, System, 0, null);
                    }

                    if(Data!= null)
                    {
                        if (Data.Ack)
                        {
                            // The check is the inverse of the refresh path's, but the outcome is
                            // the same upsert on the user id: insert when missing, replace all
                            // properties when present.
                            if (!NotificationDatabase.GetDatabase().Exist(clsEnvironment.Id))
                            {
                                var table = new NotificationTable();
                                table.Id_User = clsEnvironment.Id;
                                // A repeated registration for the same user overwrites the stored
                                // token rather than adding a second row.
                                table.Device_Token = Device_Token;
                                table.Version = VersionCode;
                                // The stored version is the real one even when 0 was sent to the
                                // server.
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
                            else
                            {
                                var table = new NotificationTable();
                                table.Id_User = clsEnvironment.Id;
                                table.Device_Token = Device_Token;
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
                        }
                        else
                        {
                            // Nothing is written locally unless the server acknowledges.
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }    
                
            }catch
            {
                // Any exception, from the request or from the local database, is returned as
                // false.
                return false;
            }
        }
    }
}
