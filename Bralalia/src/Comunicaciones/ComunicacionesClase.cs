/*
 * Detects the device's active network through Android's connectivity and Wi-Fi services and caches
 * the result in static fields that other screens read. setContext must store an Activity before
 * any connectivity check runs, because those checks get their system services from ctx.
 * ComprobarComunicaciones, or its async twin, clears and refills the Wi-Fi, mobile and SSID/BSSID
 * fields and records the type in CONEXION_ACTUAL, which isConexion later reads without checking
 * again. The isLocal helpers compare the cached SSID against SSIDs stored for windows, rooms or
 * the home, with both sides normalised by FilterSSID. GetNetworkAppStatus combines a fresh check,
 * a ping and that comparison into a status map.
 */
using Android.App;
using System.Linq;
using System.Threading.Tasks;
using Android.Net.Wifi;
using Android.Net;
using Android.Content;
using Android.OS;
using Modelo.Ventanas;
using Modelo.Wifi;
using System;
using Modelo.Habitaciones;
using Core.Environment;
using Modelo.Schema;
using Modelo.DeviceWifi;

namespace Bralalia.Comunicaciones
{
    public class ComunicacionesClase
    {
        /// <summary>
        /// These three values are the possible contents of CONEXION_ACTUAL. isConexion treats only
        /// -1 as offline, so Wi-Fi and 3G both count as connected.
        /// </summary>
        public static readonly int CONEXION_TIPO_SIN_CONEXION = -1;
        public static readonly int CONEXION_TIPO_3G = 0;
        public static readonly int CONEXION_TIPO_WIFI = 1;
        /// <summary>
        /// Holds the last result of ComprobarComunicaciones or ComprobarComunicacionesAsync. As a
        /// static int it starts at 0, which equals CONEXION_TIPO_3G, so isConexion reports a
        /// connection until the first check runs.
        /// </summary>
        public static int CONEXION_ACTUAL;
        /// <summary>
        /// Current Wi-Fi SSID with surrounding spaces and double quotes removed. It is "" when
        /// reading the Wi-Fi info fails, and it stays null after a check that found no active
        /// network. The isLocal helpers overwrite it with its FilterSSID form.
        /// </summary>
        public static string SSID = null;
        public static string BSSID = null;
        /// <summary>
        /// Every connectivity check gets its system services from this Activity, and it is null
        /// until setContext runs.
        /// </summary>
        public static Activity ctx;

        public static int NumTest = 0;

        /// <summary>
        /// Transport states from the latest check. Null means the transport was not seen on the
        /// active network in that check.
        /// </summary>
        static NetworkInfo.State wifi = null;
        static NetworkInfo.State internet_movil = null;

        /// <summary>
        /// Only stores the Activity and always returns true.
        /// </summary>
        public static bool setContext(Activity activity)
        {
            ctx = activity;
            return true;
        }
        /// <summary>
        /// Returns 1 when not on Wi-Fi, 2 when on a Wi-Fi whose SSID does not contain "BralaLia",
        /// and 0 when the SSID does contain it.
        /// </summary>
        public static int readyLink()
        {
           

            ConnectivityManager connManager = (ConnectivityManager)ctx.GetSystemService(Android.Content.Context.ConnectivityService);


            // API 23 (M) and later inspect the NetworkCapabilities of the active network, while
            // older versions read the type and state from NetworkInfo.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                NetworkCapabilities activeNetwork = connManager.GetNetworkCapabilities(connManager.ActiveNetwork);
                if (activeNetwork != null)
                {
                    if(activeNetwork.HasTransport(TransportType.Wifi))
                    {
                        // On the newer path, a Wi-Fi transport is taken as Connected directly. The
                        // state test further down therefore only matters on the NetworkInfo path,
                        // where a Wi-Fi network can still be connecting.
                        wifi = NetworkInfo.State.Connected;
                    }
                    else
                    {
                        return 1;
                    }
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                NetworkInfo actualNetInfo = connManager.ActiveNetworkInfo;

                if (actualNetInfo != null)
                {
                    if (actualNetInfo.Type == ConnectivityType.Wifi)
                    {
                        wifi = actualNetInfo.GetState();
                    }
                    else
                    {
                        return 1;
                    }
                }
                else
                {
                    return 1;
                }
            }

            // Android reports a named SSID wrapped in double quotes, so a reported value of
            // "\"Home\"" is stored as Home.
            try
            {
                SSID = ((WifiManager)ctx.GetSystemService(Android.Content.Context.WifiService)).ConnectionInfo.SSID;
                SSID = SSID.Trim();
                SSID = SSID.Replace("\"", "");

                BSSID = ((WifiManager)ctx.GetSystemService(Android.Content.Context.WifiService)).ConnectionInfo.BSSID;
                BSSID = BSSID.Trim();
                BSSID = BSSID.Replace("\"", "");
            }
            catch
            {
                // A failure reading either value empties both. An empty SSID contains no
                // "BralaLia", so a connected Wi-Fi then yields 2.
                SSID = "";
                BSSID = "";
            }

            if (wifi != NetworkInfo.State.Connected)
            {
                //Desconectado de red segura;
                return 1;
            }
            else
            {
                // Contains is case-sensitive and ordinal, so an SSID holding "bralalia" in lower
                // case yields 2.
                if (!SSID.Contains("BralaLia"))
                {
                    //Conectado a red segura;
                    return 2;
                }
                return 0;
            }
        }

        /// <summary>
        /// Returns CONEXION_TIPO_WIFI (1), CONEXION_TIPO_3G (0) or CONEXION_TIPO_SIN_CONEXION (-1),
        /// and stores the same value in CONEXION_ACTUAL. The resume's load and the connection
        /// monitors call it at once from other threads, so calls run one at a time and none reads
        /// the fields that another has just reset to null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static int ComprobarComunicaciones()
        {
            //Comprobar red AP Paridad y set SSID
            wifi = null;
            // Resetting the cached states means a transport not seen in this call stays null and
            // never keeps an earlier call's state.
            internet_movil = null;
            SSID = null;

            

            ConnectivityManager connManager = (ConnectivityManager)ctx.GetSystemService(Android.Content.Context.ConnectivityService);


            // Unlike readyLink, this records both transports, so a network that reports Wi-Fi and
            // cellular together sets both states.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                NetworkCapabilities activeNetwork = connManager.GetNetworkCapabilities(connManager.ActiveNetwork);
                if (activeNetwork != null)
                {
                    if (activeNetwork.HasTransport(TransportType.Wifi))
                    {
                        wifi = NetworkInfo.State.Connected;
                    }
                    if (activeNetwork.HasTransport(TransportType.Cellular))
                    {
                        internet_movil = NetworkInfo.State.Connected;
                    }

                }
                else
                {
                    // With no active network the result is stored and returned before the SSID is
                    // read. SSID therefore stays null and BSSID keeps its previous value.
                    CONEXION_ACTUAL = CONEXION_TIPO_SIN_CONEXION;
                    return CONEXION_TIPO_SIN_CONEXION;
                }
            }
            else
            {
                NetworkInfo actualNetInfo = connManager.ActiveNetworkInfo;

                if (actualNetInfo != null)
                {
                    // On the older path the active network has a single type, so at most one of
                    // the two states is set.
                    if (actualNetInfo.Type == ConnectivityType.Wifi)
                    {
                        wifi = actualNetInfo.GetState();
                    }

                    if (actualNetInfo.Type == ConnectivityType.Mobile)
                    {
                        internet_movil = actualNetInfo.GetState();
                    }
                }
                else
                {
                    CONEXION_ACTUAL = CONEXION_TIPO_SIN_CONEXION;
                    return CONEXION_TIPO_SIN_CONEXION;
                }
            }

            // This is the same SSID/BSSID read as in readyLink. A failure empties both fields,
            // which counts as an SSID without "BralaLia".
            try
            {
                SSID = ((WifiManager)ctx.GetSystemService(Android.Content.Context.WifiService)).ConnectionInfo.SSID;
                SSID = SSID.Trim();
                SSID = SSID.Replace("\"", "");

                BSSID = ((WifiManager)ctx.GetSystemService(Android.Content.Context.WifiService)).ConnectionInfo.BSSID;
                BSSID = BSSID.Trim();
                BSSID = BSSID.Replace("\"", "");

            }
            catch
            {
                SSID = "";
                BSSID = "";
            }

            // Wi-Fi counts only when the SSID does not contain "BralaLia". On such a Wi-Fi the
            // result falls through to mobile data or offline.
            if (wifi == NetworkInfo.State.Connected && !SSID.Contains("BralaLia"))
            {
                //Conectado a red segura;
                CONEXION_ACTUAL = CONEXION_TIPO_WIFI;
                return CONEXION_TIPO_WIFI;
            }

            // Mobile data also counts while it is still connecting, but only on the NetworkInfo
            // path, because the newer path sets only Connected. For example, a connected Wi-Fi
            // whose SSID contains "BralaLia" plus cellular gives 0 (3G), while the same Wi-Fi
            // without cellular gives -1.
            if (internet_movil == NetworkInfo.State.Connected || internet_movil == NetworkInfo.State.Connecting)
            {
                CONEXION_ACTUAL = CONEXION_TIPO_3G;
                return CONEXION_TIPO_3G;
            }

            //OFFLINE
            CONEXION_ACTUAL = CONEXION_TIPO_SIN_CONEXION;
            return CONEXION_TIPO_SIN_CONEXION;

        }

        /// <summary>
        /// Runs the same detection as ComprobarComunicaciones, but the system queries run on a
        /// thread-pool task and the result is only stored in CONEXION_ACTUAL, not returned. The
        /// cached fields are reset on the caller's thread before the task starts.
        /// </summary>
        public static async Task ComprobarComunicacionesAsync()
        {
            //Comprobar red AP Paridad y set SSID
            wifi = null;
            internet_movil = null;
            SSID = null;

            await Task.Run(() =>
            {

                ConnectivityManager connManager = (ConnectivityManager)ctx.GetSystemService(Android.Content.Context.ConnectivityService);


                if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
                {
                    NetworkCapabilities activeNetwork = connManager.GetNetworkCapabilities(connManager.ActiveNetwork);
                    if (activeNetwork != null)
                    {
                        if (activeNetwork.HasTransport(TransportType.Wifi))
                        {
                            wifi = NetworkInfo.State.Connected;
                        }
                        if (activeNetwork.HasTransport(TransportType.Cellular))
                        {
                            internet_movil = NetworkInfo.State.Connected;
                        }

                    }
                    else
                    {
                        // Here CONEXION_ACTUAL is set to offline, but the task continues on to
                        // read the SSID. The decision after the await writes CONEXION_ACTUAL
                        // again, and because both states are still null it ends offline.
                        CONEXION_ACTUAL = CONEXION_TIPO_SIN_CONEXION;

                    }
                }
                else
                {
                    NetworkInfo actualNetInfo = connManager.ActiveNetworkInfo;

                    if (actualNetInfo != null)
                    {
                        if (actualNetInfo.Type == ConnectivityType.Wifi)
                        {
                            wifi = actualNetInfo.GetState();
                        }

                        if (actualNetInfo.Type == ConnectivityType.Mobile)
                        {
                            internet_movil = actualNetInfo.GetState();
                        }
                    }
                    else
                    {
                        CONEXION_ACTUAL = CONEXION_TIPO_SIN_CONEXION;

                    }
                }

                try
                {
                    SSID = ((WifiManager)ctx.GetSystemService(Android.Content.Context.WifiService)).ConnectionInfo.SSID;
                    SSID = SSID.Trim();
                    SSID = SSID.Replace("\"", "");

                    BSSID = ((WifiManager)ctx.GetSystemService(Android.Content.Context.WifiService)).ConnectionInfo.BSSID;
                    BSSID = BSSID.Trim();
                    BSSID = BSSID.Replace("\"", "");

                }
                catch
                {
                    SSID = "";
                    BSSID = "";
                }


            });

            // Uses the same priority as ComprobarComunicaciones: Wi-Fi without "BralaLia" first,
            // then mobile data that is connected or connecting, otherwise offline.
            try
            {
                if (wifi == NetworkInfo.State.Connected && !SSID.Contains("BralaLia"))
                {
                    //Conectado a red segura;
                    CONEXION_ACTUAL = CONEXION_TIPO_WIFI;
                    return;
                }

                if (internet_movil == NetworkInfo.State.Connected || internet_movil == NetworkInfo.State.Connecting)
                {
                    CONEXION_ACTUAL = CONEXION_TIPO_3G;
                    return;
                }

                //OFFLINE
                CONEXION_ACTUAL = CONEXION_TIPO_SIN_CONEXION;
            }
            catch { }

        }

        /// <summary>
        /// Reads only the cached CONEXION_ACTUAL, so callers run ComprobarComunicaciones first to
        /// get a current answer.
        /// </summary>
        public static bool isConexion()
        {
            if (CONEXION_ACTUAL == CONEXION_TIPO_SIN_CONEXION)
            {
                return false;
            }

            return true;

        }

        /// <summary>
        /// Returns true when the current SSID equals the SSID stored on window Id_Window. If no
        /// window id is given, or its lookup fails or has a null SSID, it compares against Ssid
        /// instead. Both sides pass through FilterSSID, so "Casa_Ext2" matches "Casa". A null SSID
        /// field or a null Ssid makes FilterSSID throw, and the outer catch then returns false.
        /// </summary>
        public static bool isLocal(string Ssid,string Id_Window=null)
        {
            try {

                string SSID2 = null;

                if (Id_Window != null)
                {
                    try
                    {
                        VentanaTable ventana = VentanaDatabase.GetDatabase().Get(Id_Window);
                        SSID2 = ventana.Ssid;
                        SSID2 = FilterSSID(SSID2);
                    }
                    catch
                    {
                        SSID2 = null;
                    }
                }

                // Writes the filtered value back into the shared SSID field, so later readers see
                // it without the suffix.
                SSID = FilterSSID(SSID);
                Ssid = FilterSSID(Ssid);

                // A window SSID, when found, takes precedence and Ssid is then ignored.
                if (SSID2 == null)
                {
                    if (Ssid == null)
                    {
                        return false;
                    }
                    if (SSID==Ssid)
                    {

                        return true;
                    }
                    return false;
                }

                //Local item 
                if (SSID==SSID2)
                {
                    return true;
                }
                return false;
            
            }
            catch
            {
                return false;
            }
        }
        
        /// <summary>
        /// Returns true only when every window in the room's schema entries for clsEnvironment.Home
        /// and clsEnvironment.Id passes isLocal. A room with no entries gives true, and any failed
        /// lookup gives false through the catch.
        /// </summary>
        public static bool isLocalRoom(HabitacionTable room)
        {
            try
            {
                 SSID = FilterSSID(SSID);
        
                    foreach (SchemaTable item in SchemaDatabase.GetDatabase().GetAllByHabitacion(room.Id_Room,clsEnvironment.Home,clsEnvironment.Id))
                    {
                        VentanaTable ventana = VentanaDatabase.GetDatabase().Get(item.Id_Window);

                        // Because the window id is passed, isLocal uses the SSID stored on the
                        // window and falls back to the DeviceWifi SSID only when that lookup
                        // yields nothing.
                        if (!isLocal(DeviceWifiDatabase.GetDatabase().Get(ventana.Id_Window).Ssid, ventana.Id_Window))
                        {
                            return false;
                        }

                    }   

                return true;
            }
            catch
            {
                return false;
            }
          
        }


        /// <summary>
        /// Returns true when the filtered current SSID equals the filtered SSID of any Wi-Fi row
        /// stored for clsEnvironment.Home. An empty list or any exception gives false.
        /// </summary>
        public static bool isLocalStatus()
        {
            try
            {
                SSID = FilterSSID(SSID);
                foreach (WifiTable wifi in WifiDatabase.GetDatabase().getList(clsEnvironment.Home).ToList())
                {
                    if (FilterSSID(wifi.SSID) == SSID)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Runs the system ping for one packet with a one-second timeout, sleeps one second, then
        /// reads the exit code, where 0 means a reply arrived. If ping has not exited by then,
        /// ExitValue throws and the catch returns false, as it does for a failed Exec. The calling
        /// thread blocks for at least a second.
        /// </summary>
        public static bool TestPing(string Ip)
        {
            int exitValue = 1;
            try
            {
                Java.Lang.Process process = Java.Lang.Runtime.GetRuntime().Exec(new string[] { "ping", "-c1", "-W1", Ip });

                Java.Lang.Thread.Sleep(1000);
                exitValue = process.ExitValue();
                process.Destroy();
                
            }
            catch
            {
                return false;
            }

            if (exitValue == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
            
        }
        
        /// <summary>
        /// Runs the same ping on a thread-pool task. A failed Exec leaves exitValue at 1, so the
        /// result is false.
        /// </summary>
        public static async Task<bool> TestPingAsync(string Ip)
        {
            bool result=false;

            await Task.Run(() =>
            {
                int exitValue = 1;
                try
                {
                    Java.Lang.Process process = Java.Lang.Runtime.GetRuntime().Exec(new string[] { "ping", "-c1", "-W1", Ip });

                    Java.Lang.Thread.Sleep(1000); 

                    exitValue = process.ExitValue();
                    process.Destroy();

                }
                catch
                {
                    result = false;
                }

                if (exitValue == 0)
                {
                    result = true;
                    return;
                }
                else
                {
                    result = false;
                    return;
                }

            });

            return result;

        }

        /// <summary>
        /// Both entries start false and stay false when the check finds no connection. Otherwise
        /// InternetStatus is a ping of clsEnvironment.Ip_Internet and LocalStatus is isLocalStatus.
        /// The synchronous check and ping block the caller for about a second when online.
        /// </summary>
        public static System.Collections.Generic.IDictionary<string, bool> GetNetworkAppStatus()
        {
            System.Collections.Generic.IDictionary<string, bool> ns = new System.Collections.Generic.Dictionary<string, bool>() {
                { "InternetStatus",false},
                { "LocalStatus",false}
            };

            ComprobarComunicaciones();

            if (isConexion())
            {
                ns["InternetStatus"] = TestPing(clsEnvironment.Ip_Internet);
                ns["LocalStatus"] = isLocalStatus();

            }

            return ns;
        }

        /// <summary>
        /// The numbered suffixes are removed before the bare "_Ext"/"_EXT". In the other order,
        /// "Casa_Ext3" would leave "Casa3". Matches are removed anywhere in the name, so "
        /// Casa_EXT3 " becomes "Casa" and "Casa_Ext9" becomes "Casa9". A null argument throws.
        /// </summary>
        public static string FilterSSID(string sSID)
        {
            return sSID.Trim().Replace("_Ext1", "").Replace("_Ext2", "").Replace("_Ext3", "").Replace("_Ext4", "").Replace("_Ext5", "").Replace("_Ext6", "").Replace("_Ext7", "")
                .Replace("_EXT1", "").Replace("_EXT2", "").Replace("_EXT3", "").Replace("_EXT4", "").Replace("_EXT5", "").Replace("_EXT6", "").Replace("_EXT7", "")
                .Replace("_Ext", "").Replace("_EXT", "").Trim();
        }
    }
}
