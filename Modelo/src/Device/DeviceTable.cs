/*
 * Row type linking a network device's IP to a home.
 */
using SQLite;

namespace Modelo.Device
{
    public class DeviceTable
    {
        [PrimaryKey]
        public string Bssid { get; set; }
        public string Ip { get; set; }
        /// <summary>
        /// getHome filters rows by this value.
        /// </summary>
        public int Id_Home { get; set; }
    }
}
