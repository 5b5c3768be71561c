/*
 * Scans for Wi-Fi networks and keeps the results in static collections that every instance shares.
 * GetWifiNetworks starts a scan, sleeps 10 seconds on the calling thread and then fills
 * WiFiNetworks, Bssid and Frequency from ScanResults, while getConfiguredNetworks lists the saved
 * networks instead. getBssids and getFrequencys hand out the shared dictionaries, which the next
 * scan clears in place; scanList returns the current list, which a later scan replaces with a new
 * one.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.App;
using Android.Net.Wifi;
using Android.OS;
using AndroidX.Core.App;
using Android.Content.PM;

namespace Bralalia.Ajustes.Configurador
{

    public class clsScanWifi
    {
        
        Context context;
        /// <summary>
        /// Static so the nested WifiReceiver can read it; set by either listing method.
        /// </summary>
        static WifiManager wifi;
        public static List<string> WiFiNetworks;
        public static Dictionary<string, string> Bssid = new Dictionary<string, string>();
        public static Dictionary<string, int> Frequency = new Dictionary<string, int>();
        public System.Collections.ArrayList WifiResults = new System.Collections.ArrayList();

        public clsScanWifi(Context ctx, Activity activity)
        {
            context = ctx;

            // Permissions are requested only on API 23 or later, and only when coarse location is
            // not yet granted.
            if ((int)Build.VERSION.SdkInt >= 23)
            {
                if (context.CheckSelfPermission(Android.Manifest.Permission.AccessCoarseLocation) != Android.Content.PM.Permission.Granted)
                {


                    ActivityCompat.RequestPermissions(activity, new String[] { Android.Manifest.Permission.AccessFineLocation }, 87);
                    ActivityCompat.RequestPermissions(activity, new String[] { Android.Manifest.Permission.ChangeConfiguration }, 88);
                    ActivityCompat.RequestPermissions(activity, new String[] { Android.Manifest.Permission.ChangeNetworkState }, 89);
                    ActivityCompat.RequestPermissions(activity, new String[] { Android.Manifest.Permission.ChangeWifiState }, 90);

                }
            }
        }

        public void GetWifiNetworks()
        {


            WiFiNetworks = new List<string>();
            Bssid.Clear();
            Frequency.Clear();
            wifi = (WifiManager)context.GetSystemService(Context.WifiService);

            wifi.StartScan();

            // Fixed wait for scan results; blocks the calling thread.
            System.Threading.Thread.Sleep(10000);
            foreach (ScanResult result in wifi.ScanResults)
            {                                                        

                try
                {
                    // Surrounding quotes are stripped so names are stored bare.
                    string ssid = result.Ssid.Trim();
                    ssid = ssid.Replace("\"", "");
                    int iFrequency = result.Frequency;

                    string sBssid = result.Bssid;
                   
                    // A repeated SSID, hidden networks with an empty name included, makes
                    // Bssid.Add throw before the other two adds, so only the first result for each
                    // name reaches any of the three collections.
                    Bssid.Add(ssid, sBssid);
                    Frequency.Add(ssid, iFrequency);
                    WiFiNetworks.Add(ssid);
                    
                }

                catch
                {

                }

            }

        }

        /// <summary>
        /// Replaces WiFiNetworks with the saved networks' SSIDs without scanning; Frequency is left
        /// as it was.
        /// </summary>
        public void getConfiguredNetworks()
        {


            WiFiNetworks = new List<string>();
            wifi = (WifiManager)context.GetSystemService(Context.WifiService);

            foreach (WifiConfiguration item in wifi.ConfiguredNetworks)
            {
                string ssid = item.Ssid.Trim();
                ssid = ssid.Replace("\"", "");

                WiFiNetworks.Add(ssid);

                string sBssid = item.Bssid;
                // Bssid is not cleared here, so SSIDs that are already present keep their
                // earlier entry.
                if (!Bssid.ContainsKey(ssid))
                    Bssid.Add(ssid, sBssid);

            }

        }

        public List<string> scanList()
        {
            return WiFiNetworks;
        }

        public Dictionary<string, string> getBssids()
        {
            return Bssid;
        }

        public Dictionary<string, int> getFrequencys()
        {
            return Frequency;
        }

        /// <summary>
        /// Appends the raw, still-quoted SSIDs of the latest results to the shared list.
        /// </summary>
        class WifiReceiver : BroadcastReceiver
        {
            public override void OnReceive(Context context, Intent intent)
            {
                foreach (ScanResult ajson in wifi.ScanResults)
                {
                    WiFiNetworks.Add(ajson.Ssid);
                }
            }
        }

    }
}
