/*
 * Downloads the current user's building list and rebuilds the local schema from it. After checking
 * that the device is on a network and can ping the internet address, it calls the buildings
 * service. It then passes that service's creator and associate building lists to clsSchemaGet. A
 * reply whose error is GET_BUILDINGS_NOT_HOMES is handled like a success, and the schema is still
 * built.
 */
using CyviZa.Get_Buildings;
using Bralalia.Comunicaciones;
using Bralalia.Principal.Utils;
using Core.Schema.Get;
using Core.Errors;
using Core.Environment;
using Android.App;
using Android.Content;

namespace Bralalia.Linkers.Login
{
    static public class LinkerUpdateService
    {
        static public string Error_Message = null;
        #region Member Funcitons public
        static public bool update_Do(Activity activity) {
            try {
                // The return value is not used here. The checks below decide whether to go on.
                ComunicacionesClase.ComprobarComunicaciones();
                bool checkComunication = ComunicacionesClase.isConexion();
                bool checkPing = ComunicacionesClase.TestPing(clsEnvironment.Ip_Internet);
                // Both a network and a successful ping to clsEnvironment.Ip_Internet are needed.
                // Otherwise the result is 755 and no request is sent.
                if (checkComunication && checkPing) {
                    //obtenermos el objeto MyDeviceInfo para saber la version actual
                    MyDeviceInfo myDeviceInfo = new MyDeviceInfo(activity);
                    CyviZa.Get_Buildings.Remote_Data RemoteRequest = null;
                    Context mContext = global::Android.App.Application.Context;
                    // The token is read from the Tokens shared preferences under PushInstanceToken
                    // and is null if it was never stored. The log line prints only whether the
                    // token is present, never its value.
                    string appToken = mContext.GetSharedPreferences("Tokens", FileCreationMode.Private).GetString("PushInstanceToken", null);
                    System.Console.WriteLine("El token es:{0}", appToken != null ? "***" : "null");
                    //HACEMOS LA PETICION A LA API
                    using (clsGetBuildings Service = new clsGetBuildings()) {
                        // Only app versions strictly above UmbralVersion send the token. Older
                        // versions send null.
                        if (myDeviceInfo.GetIntAppVersionInfo() > myDeviceInfo.UmbralVersion) {
                            RemoteRequest = Service.getDo(clsEnvironment.Id, clsEnvironment.Pin, appToken);
                        } else {
                            RemoteRequest = Service.getDo(clsEnvironment.Id, clsEnvironment.Pin, null);
                        }

                        if (RemoteRequest != null) {
                            if (RemoteRequest.Ack == true) {
                                // The building lists are read from Service after its getDo call,
                                // inside the same using block, while Service is still alive.
                                using (clsSchemaGet Service1 = new clsSchemaGet(Service.Creators_Buildings, Service.Associates_Buildings)) {

                                    //CREAMOS SCHEMA
                                    if (Service1.getDo()) {
                                        return true;
                                    } else {
                                        Error_Message = clsErrorCode.getErrorMessage(773);
                                        return false;
                                    }
                                }
                            } else if (RemoteRequest.Error.Code == clsErrorCode.GET_BUILDINGS_NOT_HOMES){
                                using (clsSchemaGet Service1 = new clsSchemaGet(Service.Creators_Buildings, Service.Associates_Buildings)) {

                                    //CREAMOS SCHEMA
                                    if (Service1.getDo()) {
                                        return true;
                                    } else {
                                        Error_Message = clsErrorCode.getErrorMessage(773);
                                        return false;
                                    }
                                }
                            } else {
                                Error_Message = clsErrorCode.getMessage(RemoteRequest.Error.Code);
                                return false;
                            }
                        } else {
                            // A null reply from the buildings service maps to 752.
                            Error_Message = clsErrorCode.getErrorMessage(752);
                            return false;
                        }
                    }
                } else {
                    Error_Message = clsErrorCode.getErrorMessage(755);
                    return false;
                }
            } catch {
                // Any exception maps to 751, including a rejected reply whose Error is null.
                Error_Message = clsErrorCode.getErrorMessage(751);
                return false;
            }
        }
        #endregion

    }
}
