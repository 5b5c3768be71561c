/*
 * Refreshes the local record of one home from the server's building lists. It proceeds only when
 * the device is online and the internet address answers a ping. It then fetches the user's
 * buildings, optionally sending the push token, and rebuilds the home with clsSchemaGetHome. When
 * offline, it returns true and leaves local data as it is. Error_Message gets the server text, a
 * JSON or consistency error, or ANDROID_ERROR on an exception.
 */
using System;
using CyviZa.Get_Buildings;
using Bralalia.Comunicaciones;
using Bralalia.Principal.Utils;
using Core.Environment;
using Core.Errors;
using Core.Schema.Get;

namespace Bralalia.Linkers.Login
{
    public static class LinkerUpdateHomeService
    {
        public static String Error_Message;

        public static Boolean update_Do(int Id_Home, Android.App.Activity activity)
        {
            try
            {
                ComunicacionesClase.ComprobarComunicaciones();
                Boolean isConnected = ComunicacionesClase.isConexion();
                Boolean isAnswering = ComunicacionesClase.TestPing(clsEnvironment.Ip_Internet);
                // Both checks must pass; if either fails, the method returns true, so being
                // offline is not reported as an error.
                if (isConnected && isAnswering) 
                {
                    MyDeviceInfo ClaseUtils = new MyDeviceInfo(activity);
                    Remote_Data Data = null;

                    var prefs = Android.App.Application.Context.GetSharedPreferences("Tokens", Android.Content.FileCreationMode.Private);
                    // Reads the stored push token from the Tokens preferences; it is null when no
                    // token was saved.
                    var savedInstanceToken = prefs.GetString("PushInstanceToken", null);

                    System.Console.WriteLine("El token es:{0}", savedInstanceToken);

                    using (clsGetBuildings Conn = new clsGetBuildings())
                    {
                        // Only app builds newer than UmbralVersion send the token. For example,
                        // version code 30 against a threshold of 25 sends it, while 25 or lower
                        // sends null.
                        if(ClaseUtils.GetIntAppVersionInfo()>ClaseUtils.UmbralVersion)
                        {
                            Data = Conn.getDo(clsEnvironment.Id, clsEnvironment.Pin, savedInstanceToken);
                        }                   
                        else
                        {
                            Data = Conn.getDo(clsEnvironment.Id, clsEnvironment.Pin, null);
                        }                       

                        if(Data!= null)
                        {
                            if (Data.Ack)
                            {
                                // Built after getDo from the creator and associate lists Conn
                                // exposes, and before Conn is disposed by the using block.
                                using(clsSchemaGetHome Schema = new clsSchemaGetHome(Conn.Creators_Buildings, Conn.Associates_Buildings, Id_Home))
                                {
                                    if (Schema.getDo())
                                    {
                                        return true;
                                    }
                                    else
                                    {
                                        Error_Message = clsErrorCode.getErrorMessage(clsErrorCode.SERVER_INCONSIST_HOME);
                                        return false;
                                    }
                                }
                            }
                            else
                            {
                                // GET_BUILDINGS_NOT_HOMES is treated like success: the schema
                                // still runs for Id_Home, so the local home data is rebuilt from
                                // whatever lists Conn holds.
                                if (Data.Error.Code == clsErrorCode.GET_BUILDINGS_NOT_HOMES)
                                {
                                    using (clsSchemaGetHome Schema = new clsSchemaGetHome(Conn.Creators_Buildings, Conn.Associates_Buildings, Id_Home))
                                    {
                                        if (Schema.getDo())
                                        {
                                            return true;
                                        }
                                        else
                                        {
                                            Error_Message = clsErrorCode.getErrorMessage(clsErrorCode.SERVER_INCONSIST_HOME);
                                            return false;
                                        }
                                    }
                                }
                                else
                                {
                                    Error_Message = clsErrorCode.getMessage(Data.Error.Code);
                                    return false;
                                }                               
                            }
                        }
                        else
                        {
                            // A null reply is reported as JSON_CONNECT rather than as a server
                            // error.
                            Error_Message = clsErrorCode.getErrorMessage(clsErrorCode.JSON_CONNECT);
                            return false;
                        }
                    }
                }else
                {
                    return true;
                }
            }
            catch (Exception)
            {
                Error_Message = clsErrorCode.getErrorMessage(clsErrorCode.ANDROID_ERROR);
                return false;
            }
        }
    }
}
