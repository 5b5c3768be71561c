/*
 * Finds devices through the ESP-Touch SmartConfig library using the stored Wi-Fi credentials, then
 * saves them as the home's local device list. execute collects the IP and BSSID of each successful
 * result into two parallel lists, count reports how many were found, and save replaces the device
 * table with one row per collected IP. No method here clears the lists, so repeated execute calls
 * append to earlier findings before save.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Communications.Vinculation;
using Core.Environment;
using EspTouchMultiPlatformLIbrary;
using Modelo.Device;
using Modelo.Wifi;

namespace Bralalia.Linkers.Ajustes.Configurador.Esp32
{
    public class clsEsp32
    {
        /// <summary>
        /// Ips and Bssids are filled together, so index i of one matches index i of the other; save
        /// relies on this pairing.
        /// </summary>
        public List<String> Ips = new List<string>();
        private List<String> Bssids = new List<string>();

        public clsEsp32()
        {

        }

        public async Task<Boolean> execute()
        {
            WifiTable wifi = clsVAssistant.GetWifi();

            var Touch = new SmartConfigTask_Droid();

            Touch.SetSmartConfigTask(wifi.SSID, wifi.BSSID, wifi.Pass);

            String Ip = null;
            String Bssid = null;

            try
            {
                await Task.Run(() => {

                    // Runs on a pool thread so the library call does not hold up the caller.
                    IList<ISmartConfigResult> result = Touch.executeForResults(40);

                    if (result.Count > 0)
                    {
                        foreach (var res in result)
                        {
                            if (res.isSuc())
                            {
                                Ip = res.getInetAddress();
                                Bssid = res.getBssid();

                                // A successful result without an address ends the whole scan loop
                                // and skips any later results, yet execute still returns true.
                                if (Ip == null)
                                {
                                    return;
                                }
                                    Ips.Add(Ip);
                                    Bssids.Add(Bssid);
                            }
                        }
                    }

                });

                return true;
            }
            catch(Exception ex)
            {
                return false;
            }
        }

        public Int32 count()
        {
            return Ips.Count;
        }

        public Boolean save()
        {
            try
            {
                // The table is emptied first; if truncate reports failure, nothing is inserted and
                // save returns false.
                if (DeviceDatabase.GetDatabase().truncate())
                {
                    Int32 e = 0;
                    foreach (var Ip in Ips)
                    {
                        //Salvamos al base de datos en local
                        DeviceTable device = new DeviceTable();

                        device.Id_Home = clsEnvironment.Home;
                        // Example: Ips [A, B] with Bssids [X, Y] yields rows (A, X) and (B, Y),
                        // all tagged with the current home.
                        device.Bssid = Bssids[e];
                        device.Ip = Ip;
                        DeviceDatabase.GetDatabase().insert(device);

                        e++;
                    }
                }
                else
                {
                    //error
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
