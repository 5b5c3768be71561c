/*
 * Records which Wi-Fi network a device uses, first in the local DeviceWifi table and then on the
 * server through clsAddWifi, and returns the server's acknowledgement.
 */
using System;
using CyviZa.Wifis.Add;
using Core.Environment;
using Modelo.DeviceWifi;
using Modelo.Wifi;

namespace Bralalia.Linkers.Ajustes
{
    public static class LinkerDeviceWifi
    {
        public static Boolean add(WifiTable wifi_table, String device_id)
        {
            try
            {
                var deviceWifi = new DeviceWifiTable()
                {
                    Id_Home = wifi_table.Id_Home,
                    Bssid = wifi_table.BSSID,
                    Ssid = wifi_table.SSID,
                    Device_Id = device_id
                };

                // Upsert keyed on device id: an existing row is updated, otherwise a new one is
                // inserted.
                if (Modelo.DeviceWifi.DeviceWifiDatabase.GetDatabase().exist(device_id))
                {
                    DeviceWifiDatabase.GetDatabase().update(deviceWifi);
                }
                else {
                    DeviceWifiDatabase.GetDatabase().insert(deviceWifi);
                }

                // The local write has already happened, so a null reply or a refused Ack returns
                // false but leaves the local row in place.
                Remote_Data data = new clsAddWifi().add(clsEnvironment.Pin, deviceWifi.Id_Home, deviceWifi.Ssid, deviceWifi.Bssid, deviceWifi.Device_Id);

                if (data == null) 
                {
                    return false;  
                }

                return data.Ack;

            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
