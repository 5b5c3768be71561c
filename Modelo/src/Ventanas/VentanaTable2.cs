namespace Modelo.Ventanas
{
    /// <summary>
    /// Same key and columns as the first five of VentanaTable, without Rssi, Firmware, Ssid or
    /// SensorPush.
    /// </summary>
    public class VentanaTable2
    {
        // Id de la ventana
        [SQLite.PrimaryKey]
        public string Id_Window { get; set; }

        //Ip de la ventana
        public string Ip { get; set; }

        // Id de la prenda
        public int Id_Home { get; set; }

        //Nombre de la ventana
        public string Name { get; set; }

        //Descripcion de la ventana
        public string Description { get; set; }
    }
}
