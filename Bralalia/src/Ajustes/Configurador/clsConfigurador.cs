/*
 * Holds the Wi-Fi configurator's shared state in static fields, together with the steps that act
 * on it through Android's WifiManager. getWifis scans, records every SSID in Escaneados and, for
 * SSIDs known to VentanaDatabase under the current home id, adds them to Detectados and Windows.
 * Other methods back up, remove or restore the device's saved networks, join a network by SSID and
 * key, or find and join a network whose SSID contains "BralaLia", recording it in ConnectedWindow.
 * All state is shared by every caller, and several methods block with Thread.Sleep for many
 * seconds, so they belong off the UI thread. ctx must be set by clear or getWifis before the
 * methods that read it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Net.Wifi;
using HotSpotManager;
using System.Threading;
using Modelo.Ventanas;
using Core.Environment;

namespace Bralalia.Ajustes.Configurador
{
    public static class clsConfigurador
    {

        /// <summary>
        /// SSIDs of windows that belong to the current home, filled by getWifis and addConnected.
        /// </summary>
        public static ArrayList Detectados = new ArrayList();
        /// <summary>
        /// Every SSID from the last getWifis scan, whether or not the database knows it.
        /// </summary>
        public static List<string> Escaneados = new List<string>();
        /// <summary>
        /// Incidences and Validados only take non-empty names and are emptied by their own clear
        /// methods or by clear.
        /// </summary>
        public static ArrayList Incidences = new ArrayList();
        public static ArrayList Validados = new ArrayList();
        public static ArrayList Conectadas = new ArrayList();
        /// <summary>
        /// Rows loaded by addWindows with Ip overwritten; getWindow looks them up by Id_Window.
        /// </summary>
        public static List<VentanaTable> Windows = new List<VentanaTable>();
        /// <summary>
        /// Snapshot filled by backupConfiguredNetworks and re-added to the device by
        /// copyToConfiguredNetworks.
        /// </summary>
        public static List<WifiConfiguration> ConfiguredNetworks = new List<WifiConfiguration>();

        /// <summary>
        /// Read by GetWifiManager, getConnectedWindow and checkWifi; set by clear or getWifis.
        /// </summary>
        public static Activity ctx;
        public static WifiConfiguration CurrentSsid;
        public static clsScanWifi ScanWifi;

        /// <summary>
        /// Obtained once from the application context when the class is first used; some methods
        /// use this manager, others the one from ctx.
        /// </summary>
        public static WifiManager Manager = (WifiManager)Application.Context.GetSystemService(Context.WifiService);
        /// <summary>
        /// Set by setSsid and read by checkWifi as the network to join.
        /// </summary>
        public static string Ssid;
        public static string Psk;
        public static bool ScanDo = false;
        /// <summary>
        /// While true, connectWifi returns true at once without joining anything; in this class
        /// only clear resets it.
        /// </summary>
        public static bool Connected = false;

        public static bool DualWifi;
        /// <summary>
        /// Set by addConnected to the SSID of the current connection.
        /// </summary>
        public static string AddedWindow = null;
        /// <summary>
        /// SSID found by getConnectedWindow or getConnectedExpress, or "Not Found" when none
        /// matched.
        /// </summary>
        public static string ConnectedWindow;

        /// <summary>
        /// Resets every collection plus ScanDo, Ssid, Psk and Connected, and stores the activity as
        /// ctx; DualWifi, AddedWindow, ConnectedWindow, CurrentSsid and ScanWifi keep their values.
        /// </summary>
        public static bool clear(Activity activity)
        {

            try
            {
                Detectados.Clear();
                Escaneados.Clear();
                Incidences.Clear();
                Validados.Clear();
                Conectadas.Clear();
                Windows.Clear();
                ConfiguredNetworks.Clear();

                ScanDo = false;
                Ssid = null;
                Psk = null;
                Connected = false;
                ctx = activity;

                return true;

            }

            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Removes each saved network in turn; an exception stops the loop and returns false,
        /// leaving the rest in place.
        /// </summary>
        public static bool delConfiguredNetworks()
        {

            try
            {
              
                foreach (WifiConfiguration item in Manager.ConfiguredNetworks)
                {

                    Manager.RemoveNetwork(item.NetworkId);


                }

                return true;

            }

            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Takes a fresh snapshot of the saved list, clearing the previous one first, so
        /// copyToConfiguredNetworks can add it back, for example after delConfiguredNetworks.
        /// </summary>
        public static bool backupConfiguredNetworks()
        {

            try
            {
                ConfiguredNetworks.Clear();
              
                foreach (WifiConfiguration item in Manager.ConfiguredNetworks)
                {

                    ConfiguredNetworks.Add(item);


                }

                return true;

            }

            catch
            {
                return false;
            }

        }
        /// <summary>
        /// Returns true once the loop finishes, whatever id each AddNetwork call returns.
        /// </summary>
        public static bool copyToConfiguredNetworks()
        {
        
            try
            {
              
                foreach (WifiConfiguration item in ConfiguredNetworks)
                {

                    Manager.AddNetwork(item);


                }

                return true;

            }

            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Loads the database row for the SSID and replaces its Ip with the configurator address
        /// before caching it. If Get returns null, setting Ip throws and the method returns false;
        /// adding the same SSID twice caches two rows, and getWindow returns the first.
        /// </summary>
        public static bool addWindows(string ssid)
        {
            try
            {
                if (!String.IsNullOrEmpty(ssid))
                {

                    VentanaTable window = VentanaDatabase.GetDatabase().Get(ssid);
                    window.Ip = clsEnvironment.Ip_Configurador;
                    Windows.Add(window);
                    return true;

                }

                else
                {
                    return false;
                }
            }

            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the first cached window whose Id_Window equals the SSID exactly, or null when
        /// none matches.
        /// </summary>
        public static VentanaTable getWindow(string ssid)
        {
            try
            {
                var raw = Windows.Cast<VentanaTable>().Where(Window => Window.Id_Window == ssid);

                if(raw.Count() > 0)
                {
                    return raw.ElementAt(0);
                }

                else
                {
                    return null;
                }
            }

            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Null or empty input leaves the stored value unchanged and returns false.
        /// </summary>
        public static bool setSsid(string ssid)
        {
            try
            {
                if (!String.IsNullOrEmpty(ssid))
                {

                    Ssid = ssid;
                    return true;

                }

                else
                {
                    return false;
                }
            }

            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Same rule as setSsid: null or empty keeps the old key and returns false.
        /// </summary>
        public static bool setPsk(string psk)
        {
            try
            {
                if (!String.IsNullOrEmpty(psk))
                {

                    Psk = psk;
                    return true;

                }

                else
                {
                    return false;
                }
            }

            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Null or empty names are skipped but the call still returns true; duplicates are kept.
        /// </summary>
        public static bool addIncidences(string Window)
        {
            try
            {
                if (!String.IsNullOrEmpty(Window))
                {

                    Incidences.Add(Window);

                }

                return true;
            }

            catch
            {
                return false;
            }
        }

        public static bool clearIncidences()
        {
            try
            {
                Incidences.Clear();
                return true;
            }

            catch
            {
                return false;
            }
        }

        /// <summary>
        /// True only when no incidence is recorded.
        /// </summary>
        public static bool isEmptyIncidences()
        {
            try
            {
                if (Incidences.Count == 0)
                {

                    return true;

                }
                else
                {
                    return false;
                }
            }

            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Same rule as addIncidences: empty names are skipped yet return true.
        /// </summary>
        public static bool addValidados(string Window)
        {
            try
            {
                if (!String.IsNullOrEmpty(Window))
                {

                    Validados.Add(Window);

                }

                return true;
            }

            catch
            {
                return false;
            }
        }

        public static bool clearValidados()
        {
            try
            {
                Validados.Clear();
                return true;
            }

            catch
            {
                return false;
            }
        }

        public static bool isEmptyValidados()
        {
            try
            {
                if (Validados.Count == 0)
                {

                    return true;

                }
                else
                {
                    return false;
                }
            }

            catch
            {
                return false;
            }
        }
        public static bool clearDetectados()
        {
            try
            {
                Detectados.Clear();
                return true;
            }

            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Unlike addIncidences and addValidados, accepts null and duplicate entries.
        /// </summary>
        public static bool addDetectados(string Wifi)
        {
            try
            {
                Detectados.Add(Wifi);
                return true;
            }

            catch
            {
                return false;
            }
        }

        public static bool clearEscaneados()
        {
            try
            {
                Escaneados.Clear();
                return true;
            }

            catch
            {
                return false;
            }
        }

        public static bool addEscaneados(string Wifi)
        {
            try
            {
                Escaneados.Add(Wifi);
                return true;
            }

            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Depends on ctx, so it throws when neither clear nor getWifis has set it; the callers
        /// catch that and return false.
        /// </summary>
        public static WifiManager GetWifiManager()
        {
            return (WifiManager)ctx.GetSystemService(Context.WifiService);
        }

        /// <summary>
        /// Keeps the current connection if its SSID already contains "BralaLia". Otherwise it
        /// scans, joins the matching open network with the highest frequency and waits for the
        /// link. It blocks for at least about 10 seconds, so do not call it on the UI thread.
        /// </summary>
        public static bool getConnectedWindow()
        {
            //Comprobar las ventanas WIFI, se conecta a ella

            try
            {
                // ConnectionInfo.SSID is reported in double quotes; trimming and stripping them
                // leaves the bare name for the substring test.
                string sSid = GetWifiManager().ConnectionInfo.SSID;

                sSid = sSid.Trim();
                sSid = sSid.Replace("\"", "");

                if (sSid.Contains("BralaLia"))
                {
                    ConnectedWindow = sSid;
                    return true;
                }
                else
                {
                
                    WifiManager wifiM = (WifiManager)ctx.GetSystemService(Context.WifiService);
                    // Gives the scan a fixed 5 seconds; ScanResults then holds whatever the system
                    // last reported.
                    wifiM.StartScan();
                    Thread.Sleep(5000);

                
                    string BssidCorrect = null;
                    string Ssid = null;
                    string Bssid = null;
                    string SsidCorrect = null;
                    int iFrequency = 0;
                    int iFrequencyCorrect = 0;
                    int iPriority = 0;
                    int iPriorityNew = 0;
                    // Keeps the matching result with the highest Frequency, the first seen winning
                    // ties; results at 2412 and 5180 pick the 5180 one. The chosen SSID is wrapped
                    // in quotes, the form WifiConfiguration uses.
                    foreach (ScanResult result in wifiM.ScanResults)
                    {
                        // A result whose Ssid is null throws here and is skipped.
                        try
                        {
                            if (result.Ssid.Contains("BralaLia"))
                            {

                                Ssid = result.Ssid;
                                Ssid = Ssid.Trim();
                                Ssid = String.Format("\"{0}\"", Ssid);

                                iFrequency = result.Frequency;

                                Bssid = result.Bssid;

                                if (SsidCorrect == null)
                                {

                                    SsidCorrect = Ssid;
                                    BssidCorrect = Bssid;
                                    iFrequencyCorrect = iFrequency;

                                }

                                else if (iFrequency > iFrequencyCorrect)
                                {
                                    SsidCorrect = Ssid;
                                    BssidCorrect = Bssid;
                                    iFrequencyCorrect = iFrequency;
                                }

                            }
                        }

                        catch
                        {

                        }
                    }

                    if (SsidCorrect != null)
                    {

                        int newWifiID = -1;

                        // Finds the highest saved priority and removes every saved "BralaLia"
                        // network, so only the new entry below remains.
                        foreach (WifiConfiguration item in wifiM.ConfiguredNetworks)
                        {

                            // A priority of 0 counts as not yet set, so the loop ends with the
                            // largest priority seen; saved priorities 3, 7 and 5 leave 7.
                            if (iPriority == 0)
                            {
                                iPriority = item.Priority;
                            }

                            else
                            {
                                if (item.Priority > iPriority)
                                {
                                    iPriority = item.Priority;
                                }
                            }

                            if (item.Ssid.Contains("BralaLia"))
                            {
                                wifiM.RemoveNetwork(item.NetworkId);
                            
                                try
                                {
                                    wifiM.SaveConfiguration();
                                }

                                catch
                                {

                                }

                            
                            }

                        }

                        // One above the highest saved priority, so 7 becomes 8 and the new entry
                        // ranks above every saved network.
                        iPriorityNew = iPriority + 1;

                        wifiM.Disconnect();
                        WifiApManager WifiAp = new WifiApManager(ctx);


                        WifiConfiguration wifiConfig = new WifiConfiguration();
                        wifiConfig.Ssid = SsidCorrect;
                        wifiConfig.Bssid = BssidCorrect;
                        wifiConfig.Priority = iPriorityNew;
                        wifiConfig.StatusField = WifiStatus.Enabled;
                        // Open network: no key management, no key.
                        wifiConfig.AllowedKeyManagement.Set((int)KeyManagementType.None);
                        newWifiID = wifiM.AddNetwork(wifiConfig);

                        // Read after Disconnect; disabling that network keeps the device from
                        // going back to it instead of the new entry.
                        int oldWifiID = wifiM.ConnectionInfo.NetworkId;

                        wifiM.DisableNetwork(oldWifiID);
                        wifiM.EnableNetwork(newWifiID, true);
                        wifiM.Reconnect();;

                        ConnectivityManager mgr = (ConnectivityManager)ctx.GetSystemService(Context.ConnectivityService);
                        NetworkInfo.State state = mgr.GetNetworkInfo(ConnectivityType.Wifi).GetState();
                    
                        int a = 0;

                        // Polls once a second for at most 10 seconds while the link is still
                        // disconnecting, disconnected or connecting, then waits 5 more seconds;
                        // with the scan wait this path takes between about 10 and 20 seconds.
                        while ((state == NetworkInfo.State.Disconnecting || state == NetworkInfo.State.Disconnected || state == NetworkInfo.State.Connecting) && a < 10)
                        {
                            Thread.Sleep(1000);
                            a++;
                            state = mgr.GetNetworkInfo(ConnectivityType.Wifi).GetState();

                        }

                        Thread.Sleep(5000);
                        
                        wifiM = (WifiManager)ctx.GetSystemService(Context.WifiService);

                        string sSidConnected = null;

                        sSidConnected = wifiM.ConnectionInfo.SSID;
                        sSidConnected = sSidConnected.Replace("\"", "");


                        // Success only if the joined SSID contains "BralaLia"; otherwise
                        // ConnectedWindow becomes "Not Found".
                        if (sSidConnected.Contains("BralaLia"))
                        {
                            ConnectedWindow = sSidConnected;
                            return true;
                        }
                        else
                        {
                            ConnectedWindow = "Not Found";
                            return false;
                        }

                    }

                    else
                    {
                        ConnectedWindow = "Not Found";
                        return false;  
                    }

                   

                }
            }

            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Quick check with no scan and no connect: reads the current SSID, strips its quotes and
        /// sets ConnectedWindow.
        /// </summary>
        public static bool getConnectedExpress()
        {

            try
            {

                string sSid = GetWifiManager().ConnectionInfo.SSID;

                sSid = sSid.Trim();
                sSid = sSid.Replace("\"", "");

                if (sSid.Contains("BralaLia"))
                {
                    ConnectedWindow = sSid;
                    return true;
                }
                else
                {
                    ConnectedWindow = "Not Found";
                    return false;
                }

            }

            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Same test on a given SSID without stripping quotes; a null argument returns false and
        /// leaves ConnectedWindow unchanged.
        /// </summary>
        public static bool getConnectedExpress(string sSid)
        {

            try
            {
                if (sSid.Contains("BralaLia"))
                {
                    ConnectedWindow = sSid;
                    return true;
                }
                else
                {
                    ConnectedWindow = "Not Found";
                    return false;
                }

            }

            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Enables Wi-Fi if needed, then scans through clsScanWifi, which blocks about 10 seconds.
        /// Each scanned SSID goes to Escaneados; those the database knows and whose Id_Home equals
        /// clsEnvironment.Home also go to Detectados and Windows. Detectados and Escaneados are
        /// cleared first but Windows is not, so repeated calls can add the same window again.
        /// </summary>
        public static bool getWifis(Activity activity)
        {
            try
            {

                if (!Manager.IsWifiEnabled)
                {
                    Manager.SetWifiEnabled(true);

                }

                // The constructor may request location and Wi-Fi permissions on Android 6 and
                // later.
                ScanWifi = new clsScanWifi(activity.ApplicationContext, activity);
                ScanWifi.GetWifiNetworks();

                ctx = activity;

                clearDetectados();
                clearEscaneados();

                foreach (string item in ScanWifi.scanList())
                {

                    addEscaneados(item);

                    if (VentanaDatabase.GetDatabase().Existe(item))
                    {
                        if(VentanaDatabase.GetDatabase().Get(item).Id_Home == clsEnvironment.Home)
                        {
                            addDetectados(item);
                            addWindows(item);
                        }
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
        /// Joins Ssid with the given key at top priority, waits a fixed 15 seconds, and returns
        /// true if the active network is then Wi-Fi and connected or connecting; any Wi-Fi network
        /// passes this test, not only Ssid.
        /// </summary>
        public static bool checkWifi(string psk)
        {
            try
            {

                string sSid = Ssid;
                string sPsk = psk;

                int maxPriority = setMaxPriority();

                var wc = new WifiConfiguration();
                // SSID and key are wrapped in double quotes, the form WifiConfiguration uses for
                // text values.
                wc.Ssid = string.Format("\"{0}\"", sSid);
                wc.PreSharedKey = string.Format("\"{0}\"", sPsk);
                wc.Priority = maxPriority;

                int newNetId = Manager.AddNetwork(wc);

                // -1 means the system rejected the configuration.
                if (newNetId == -1)
                {
                    return false;
                }

                Manager.Disconnect();
                if (!Manager.EnableNetwork(newNetId, true))
                {
                    return false;
                }
                Manager.Reconnect();

                Thread.Sleep(15000);

                NetworkInfo mWifi = ((ConnectivityManager)ctx.GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;

                

                if (mWifi != null && mWifi.Type == ConnectivityType.Wifi && mWifi.IsConnectedOrConnecting)
                {
                    return true;
                }

                else
                {
                    return false;
                }
            }

            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns one above the highest saved priority, so priorities 2 and 5 give 6; no saved
        /// networks, or none above 0, give 1, and an exception gives -1.
        /// </summary>
        static int setMaxPriority()
        {
            try
            {
                int iPriority = 0;
                int iPriorityMax = 0;
                foreach (WifiConfiguration item in Manager.ConfiguredNetworks)
                {
                    iPriority = item.Priority;
                    if (iPriority > iPriorityMax)
                    {
                        iPriorityMax = iPriority;
                    }
                }

                iPriorityMax++;

                return iPriorityMax;
            }

            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Substring test on the raw, quoted SSID, so "Home" also matches a connection to "Home2";
        /// a null SSID returns false.
        /// </summary>
        static bool isConnected(string ssid)
        {
            
            try
            {

                if (Manager.ConnectionInfo.SSID.Contains(ssid))
                {

                    return true;

                }
                
                else
                {

                    return false;

                }

            }

            catch
            {

                return false;

            }

        }

        /// <summary>
        /// Records the current network as the added window: sets AddedWindow, caches its row
        /// through addWindows, whose result is not checked, and appends it to Detectados.
        /// </summary>
        public static bool addConnected()
        {
            try
            {

                string sSid = GetWifiManager().ConnectionInfo.SSID;

                sSid = sSid.Trim();
                sSid = sSid.Replace("\"", "");

                AddedWindow = sSid;
                addWindows(sSid);
                Detectados.Add(sSid);
                return true;
            }

            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Joins the network, as an open one when psk is empty, unless Connected is already set,
        /// in which case it returns true without doing anything.
        /// </summary>
        public static bool connectWifi(string ssid, string psk)
        {
            try
            {
               
                if (!Connected)
                {
                    string sSid = ssid;

                    var wc = new WifiConfiguration();
                    int maxPriority = setMaxPriority();
                    wc.Ssid = string.Format("\"{0}\"", sSid);
                    wc.Priority = maxPriority;
                    // Empty psk configures an open network; otherwise WPA-PSK with the key in
                    // quotes.
                    if (String.IsNullOrEmpty(psk))
                    {
                        wc.AllowedKeyManagement.Set((int)KeyManagementType.None);
                    }
                    else
                    {
                        wc.AllowedKeyManagement.Set((int)KeyManagementType.WpaPsk);
                        wc.PreSharedKey = string.Format("\"{0}\"", psk);
                    }

                    int newNetId = Manager.AddNetwork(wc);

                    if (newNetId == -1)
                    {
                        return false;
                    }

                    Manager.Disconnect();
                    if (!Manager.EnableNetwork(newNetId, true))
                    {
                        return false;
                    }

                    // Waits 2 seconds after enabling, reconnects, then waits 15 more before
                    // checking the SSID by substring through isConnected.
                    System.Threading.Thread.Sleep(2000);
                    Manager.Reconnect();

                    System.Threading.Thread.Sleep(15000);
                    return isConnected(ssid);

                }

                return true;
                
            }

            catch
            {
                return false;
            }
        }
    }
}
