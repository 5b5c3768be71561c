/*
 * Row type for a network saved for a home: display name, SSID, BSSID, passphrase in Pass and a
 * Dual flag.
 */
namespace Modelo.Wifi
{
    using SQLite;

    public class WifiTable
    {
        public int Id_Home { get; set; }
        public string Name { get; set; }
        public string SSID { get; set; }
        public string BSSID { get; set; }
        public string Pass { get; set; }
        public bool Dual { get; set; }

        public override string ToString()
        {
            return null;
        }
    }
}
