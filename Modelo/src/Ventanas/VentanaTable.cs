namespace Modelo.Ventanas
{
    /// <summary>
    /// Id_Window is the primary key, so each window is stored once whatever home it belongs to.
    /// </summary>
    public class VentanaTable
    {
        //Id de la ventana
        [SQLite.PrimaryKey]
        public string Id_Window { get; set; }

        //Ip de la ventana
        public string Ip { get; set; }

        //Id de la prenda
        public int Id_Home { get; set; }
        
        //Nombre de la ventana
        public string Name { get; set; }

        //Descripcion de la ventana
        public string Description { get; set; }

        public int Rssi { get; set; }

        /// <summary>
        /// Firmware and Ssid stay null until set; SensorPush defaults to false.
        /// </summary>
        public string Firmware { get; set; } = null;

        public string Ssid { get; set; } = null;

        public bool SensorPush { get; set; } = false;
    }
}
