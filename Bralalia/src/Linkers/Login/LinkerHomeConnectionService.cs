/*
 * Refreshes how each window of the current home can be reached, then redraws whichever window
 * screen is showing. update_Do asks the remote service about every window when both a network and
 * internet are up. Otherwise it marks the windows as local, but only if at least one of them has a
 * local connection. check_Do does the same for the windows currently listed as disconnected. Both
 * depend on CheckNetConnections, which stores the current activity and the network flags in shared
 * static fields that the later steps and the UI helpers read.
 */
using AndroidX.Fragment.App;
using Bralalia.Comunicaciones;
using Bralalia.Principal;
using Bralalia.Ventanas;
using Bralalia.Principal.Utils;
using CyviZa.Home_Connection;
using Core.Errors;
using Core.Environment;
using Modelo.Ventanas;
using Modelo.WindowConnection;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials; 
using Modelo.Servicios;

namespace Bralalia.Linkers.Login {
    /// <summary>
    /// Results come back as a bool plus the static Error_Message. UI work is posted through
    /// RunOnUiThread, so these methods can be called from a background thread.
    /// </summary>
    static public class LinkerHomeConnectionService {


        static public string Error_Message = null;
        /// <summary>
        /// Holds the last remote reply. Each online update_Do replaces it, including with null when
        /// the service returns null.
        /// </summary>
        static public Remote_Data Data = new Remote_Data();

        /// <summary>
        /// These are defaults until CheckNetConnections overwrites them with the current values
        /// from ComunicacionesClase.
        /// </summary>
        static public int ConnectionType = 1;
        static public bool ConnectionState = false;
        static public bool InternetState = false;

        /// <summary>
        /// Set by CheckNetConnections from Platform.CurrentActivity. The cast throws if the
        /// foreground activity is some other type, and the callers' catch turns that into 751.
        /// </summary>
        static public DrawerActivityPrincipal MyMainActivity;

        static public bool update_Do() {
            try {
                CheckNetConnections();
                // The online path needs both LAN and internet. The reply lists each window with
                // its active flag and IP, and each entry is passed to DeviceConnectivityAdmin in
                // turn.
                if (ConnectionState && InternetState) {
                    using (HomeConnection Service = new HomeConnection()) {
                        Data = Service.connections(clsEnvironment.Id, clsEnvironment.Pin, clsEnvironment.Home);
                        if (Data != null) {
                            if (Data.Ack) {
                                if (Data.Window_Data != null) {
                                    DeviceConnectivityAdmin deviceConAdmin = new DeviceConnectivityAdmin(ConnectionState, InternetState, ConnectionType);
                                    foreach (Window_Data Item in Data.Window_Data) {
                                        deviceConAdmin.UpdateConnectivity(Item.Id_Window, Item.Active, Item.Ip);
                                    }
                                    // The home's connectivity mode is re-read only after every
                                    // window has been updated, so it reflects the new per-window
                                    // states.
                                    clsEnvironment.ConnectivityMode = WindowConnectionDatabase.GetDatabase().GetMode(clsEnvironment.Home);
                                    FragmentManager fm = MyMainActivity.SupportFragmentManager;
                                    UpdateWindowList(fm);
                                    UpdateEditTB(fm);
                                    return true;
                                } else {
                                    Error_Message = clsErrorCode.getErrorMessage(772);
                                    return false;
                                }
                            } else {
                                // When Ack is false, the server's own error code is turned into
                                // the message.
                                Error_Message = clsErrorCode.getMessage(Data.Error.Code);
                                return false;
                            }
                        } else {
                            Error_Message = clsErrorCode.getErrorMessage(772);
                            return false;
                        }
                    }
                } else {
                    // Offline path: the home's windows come from the local database. If none of
                    // them has a local connection, the call fails with 755 and nothing is updated.
                    DeviceConnectivityAdmin deviceConAdmin = new DeviceConnectivityAdmin(ConnectionState, InternetState, ConnectionType);
                    List<VentanaTable> windowList = VentanaDatabase.GetDatabase().GetAllByHome(clsEnvironment.Home).ToList();
                    if (isAnyLocal(clsEnvironment.Home, deviceConAdmin, windowList)) {
                        foreach (VentanaTable Item in windowList) {
                            deviceConAdmin.UpdateConnectivityInLocal(Item.Id_Window);
                        }
                        clsEnvironment.ConnectivityMode = WindowConnectionDatabase.GetDatabase().GetMode(clsEnvironment.Home);
                        FragmentManager fm = MyMainActivity.SupportFragmentManager;
                        UpdateWindowList(fm);
                        UpdateEditTB(fm);
                        return true;
                    } else {
                        Error_Message = clsErrorCode.getErrorMessage(755);
                        return false;
                    }
                }
            } catch {
                // Any exception, including a missing fragment in the container, maps to 751.
                Error_Message = clsErrorCode.getErrorMessage(751);
                return false;
            }
        }
        /// <summary>
        /// Only the ids in WindowConnectionDatabase.DisConnecteds are retried. An empty list
        /// returns false with 771 before any network probe.
        /// </summary>
        static public bool check_Do() {
            try {
                List<string> idWindowDisconnected = WindowConnectionDatabase.DisConnecteds;
                if (idWindowDisconnected.Count != 0) {
                    CheckNetConnections();
                    DeviceConnectivityAdmin deviceConAdmin = new DeviceConnectivityAdmin(ConnectionState, InternetState, ConnectionType);
                    if (ConnectionState && InternetState) {
                        foreach (string Item in idWindowDisconnected) {
                            deviceConAdmin.UpdateConnectivityByMode(2, Item, clsEnvironment.Home);
                        }
                        clsEnvironment.ConnectivityMode = WindowConnectionDatabase.GetDatabase().GetMode(clsEnvironment.Home);
                        FragmentManager fm = MyMainActivity.SupportFragmentManager;
                        UpdateWindowList(fm);
                        UpdateEditTB(fm);
                        return true;
                    } else {
                        // Offline retry goes ahead if at least one listed window has a local
                        // connection. It then updates every listed window, not just the local
                        // ones.
                        if (isAnyLocal(clsEnvironment.Home, deviceConAdmin, idWindowDisconnected)) { 
                            foreach (string Item in idWindowDisconnected) {
                                deviceConAdmin.UpdateConnectivityInLocal(Item);
                            }
                        clsEnvironment.ConnectivityMode = WindowConnectionDatabase.GetDatabase().GetMode(clsEnvironment.Home);
                        FragmentManager fm = MyMainActivity.SupportFragmentManager;
                        UpdateWindowList(fm);
                        UpdateEditTB(fm);
                        return true;
                        } else {
                            Error_Message = clsErrorCode.getErrorMessage(755);
                            return false;
                        }
                    }
                } else {
                    Error_Message = clsErrorCode.getErrorMessage(771);
                    return false;
                }
            } catch  {
                Error_Message = clsErrorCode.getErrorMessage(751);
                return false;
            }
        }
        /// <summary>
        /// The fragment type must equal VentanasFragmentPrincipal exactly, because GetType equality
        /// does not match subclasses. If the container holds no fragment, MenuFragment is null and
        /// GetType throws.
        /// </summary>
        static public void UpdateWindowList(FragmentManager fm) {
            AndroidX.Fragment.App.Fragment MenuFragment = fm.FindFragmentById(Resource.Id.FragmentContainer);
            if (MenuFragment.GetType() == typeof(VentanasFragmentPrincipal)) {
                VentanasFragmentPrincipal ListWinFragment = (VentanasFragmentPrincipal)MenuFragment;
                MyMainActivity.RunOnUiThread(() => {
                    ListWinFragment.updateView();
                });
            }
        }
        /// <summary>
        /// When the edit screen is showing, the edit fragment is looked up inside its child view
        /// pager on the calling thread. Only the refresh of its delete toolbar item runs on the UI
        /// thread.
        /// </summary>
        static public void UpdateEditTB(FragmentManager fm) {
            AndroidX.Fragment.App.Fragment MenuFragment = fm.FindFragmentById(Resource.Id.FragmentContainer);
            if (MenuFragment.GetType() == typeof(VentanasFragmentEditarPrincipal)) {
                VentanasFragmentEditar WinEdit = (VentanasFragmentEditar)MenuFragment.ChildFragmentManager.FindFragmentById(Resource.Id.view_pager_ventanas_editar);
                MyMainActivity.RunOnUiThread(() => {
                    WinEdit.UpdateTBDeleteItem();
                });
            }
        }
        /// <summary>
        /// Must run before the other steps, because it sets MyMainActivity, ConnectionType,
        /// ConnectionState and InternetState for them. The status dictionary must contain the
        /// InternetStatus and LocalStatus keys, or the indexer throws KeyNotFoundException.
        /// </summary>
        static public void CheckNetConnections() {
            MyMainActivity = (DrawerActivityPrincipal)Platform.CurrentActivity;
            ConnectionType = ComunicacionesClase.ComprobarComunicaciones();
            ConnectionState = ComunicacionesClase.isConexion(); //comprobamos si estamos conectadoos a alguna red LAN
            IDictionary<string, bool> myNetAppStatus = ComunicacionesClase.GetNetworkAppStatus(); // ahora comprobamos si estamos conectados a internet
            InternetState = myNetAppStatus["InternetStatus"];
            ToggleNetStatusItems(myNetAppStatus);
        }

        /// <summary>
        /// Both status items are toggled in one UI-thread callback, from the same dictionary that
        /// CheckNetConnections read.
        /// </summary>
        static private void ToggleNetStatusItems(IDictionary<string, bool> myNetAppStatus) {
            MyMainActivity.RunOnUiThread(() => {
                MyMainActivity.ToggleInternetStatusItem(myNetAppStatus["InternetStatus"]);
                MyMainActivity.ToggleLocalStatusItem(myNetAppStatus["LocalStatus"]);
            });
        }

        /// <summary>
        /// Stops at the first window that has a local connection. An empty list gives false.
        /// </summary>
        static public bool isAnyLocal(int idHome, DeviceConnectivityAdmin deviceConAdmin, List<VentanaTable> windowList) {
            bool AnyLocal = false;
            foreach (VentanaTable Item in windowList) {
                if (deviceConAdmin.IsLocalConnection(Item.Id_Window)) {
                    AnyLocal = true;
                    break; //si hay alguna conexion local
                }
            }
            return AnyLocal;
        }

        /// <summary>
        /// The same check for window ids given as strings, used by check_Do on the disconnected
        /// list.
        /// </summary>
        static public bool isAnyLocal(int idHome, DeviceConnectivityAdmin deviceConAdmin, List<string> windowList) {
            bool AnyLocal = false;
            foreach (string Item in windowList) {
                if (deviceConAdmin.IsLocalConnection(Item)) {
                    AnyLocal = true;
                    break;
                }
            }
            return AnyLocal;
        }
    }
}
