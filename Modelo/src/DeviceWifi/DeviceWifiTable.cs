/*
 * Row type linking a Wi-Fi device to a home and network.
 */
using SQLite;

namespace Modelo.DeviceWifi
{
    public class DeviceWifiTable
    {
        [PrimaryKey]
        public string Device_Id { get; set; }
        /// <summary>
        /// Get(int) and delete(int) select rows by this value.
        /// </summary>
        public int Id_Home { get; set; }
        public string Bssid { get; set; }
        public string Ssid { get; set; }
    }
}
