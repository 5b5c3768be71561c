using Core.Connection.P_802_11.Ssl.AP_Esp32;
using Core.Environment;
using Core.Errors;
using Core.Administration.Union.Esp32.AP;
using Modelo.Wifi;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using static Core.Connection.P_802_11.Ssl.AP_Esp32.clsConnection;

namespace Core.Communications.Vinculation
{
    /// <summary>
    /// Static state for one pairing session: the target Wi-Fi, the device being added, IPs found by
    /// scans and the windows paired so far. clear() resets it between sessions.
    /// </summary>
    public static class clsVAssistant
    {
        static WifiTable Wifi = new WifiTable();

        static string Device;
        static int DeviceType;
        static int Version;

        //Devices scanns.
        static List<string> Ips = new List<string>();
        static List<string> VinculatedIds = new List<string>();

        /// <summary>
        /// This field is never assigned; scanPing uses a local variable of the same name.
        /// </summary>
        static clsVinculation Vinculation;

        public static bool isDual()
        {
            return Wifi.Dual;
        }

        public static void setDevice(int deviceType, string device, int version)
        {
            Device = device;
            DeviceType = deviceType;
            Version = version;
        }

        public static int deviceType()
        {
            return DeviceType;
        }

        public static string device()
        {
            return Device;
        }

        public static int version()
        {
            return Version;
        }

        public static bool clear()
        {
            try
            {
                //Clear Object.
                Device = null;
                Version = 0;

                Wifi = new WifiTable();
                Ips.Clear();
                VinculatedIds.Clear();

                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool addWifi(string bssid, string ssid, string psk, bool dual)
        {
            try
            {
                Wifi.BSSID = bssid;
                Wifi.SSID = ssid;
                Wifi.Name = ssid;
                Wifi.Pass = psk;
                Wifi.Id_Home = clsEnvironment.Home;
                Wifi.Dual = dual;
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static WifiTable GetWifi()
        {
            return Wifi;
        }

        public static List<string> GetIps()
        {
            return Ips;
        }

        /// <summary>
        /// Merges the hosts found on this scan into Ips without duplicates, so repeated scans only
        /// add to the list. Returns false when this scan found nothing, even if earlier scans did.
        /// </summary>
        public static bool scanPing(String ip_base)
        {
            try
            {
                clsVinculation Vinculation = new clsVinculation(ip_base);
                // multicast returns once all ping threads have finished, so the list is complete.
                Vinculation.multicast();

                if (Vinculation.Ips.Count() > 0)
                {
                    if (Ips.Count() == 0)
                    {
                        Ips.AddRange(Vinculation.Ips);
                    }
                    else
                    {
                        
                        foreach (String ip in Vinculation.Ips)
                        {
                            Boolean exist = false;
                            foreach (String ip2 in Ips)
                            {
                                if (ip2.Equals(ip))
                                {
                                    exist = true;
                                    break;
                                }
                            }

                            if (!exist)
                            {
                                Ips.Add(ip);
                            }
                        }
                    }
                }
                else
                {
                    return false;
                }

                return true;
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
                return false;
            }

        }

        public static void AddVinculatedId(String id_window)
        {
            VinculatedIds.Add(id_window);
        }

        public static List<string> GetVinculatedIds()
        {
            return VinculatedIds;
        }

        /// <summary>
        /// The ip argument is overwritten, so the credentials always go to the device's
        /// access-point address on port 443. Returns true even if the send fails, as long as
        /// nothing throws.
        /// </summary>
        public static bool vinculationAp(string ip, string home_token)
        {
            try
            {
                ip = clsEnvironment.Ip_Ap_Esp32;

                clsConnection Connection = new clsConnection();
                Connection.Connect(new Addresing(ip, 443));

                JUnion JUnion = new JUnion();
                string buffer = JUnion.zip(home_token, Wifi.SSID, Wifi.Pass);
                buffer += "\r\n";
                Connection.send(Encoding.UTF8.GetBytes(buffer));
                Connection.closeConnection();
                // Short pause after closing so the device can take the credentials before the
                // caller moves on.
                Thread.Sleep(500);

                return true;
            }
            catch
            {
                return false;
            }
        }

    }
}
