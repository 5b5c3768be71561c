using SQLite;

namespace Modelo.Ventanas
{
    /// <summary>
    /// Carries a new Ip keyed by CodVentana, which ActualizarIp matches against Id_Window.
    /// </summary>
    public class IpTable
    {
        //Codigo de la ventana
        [PrimaryKey]
        public string CodVentana { get; set; }

        //Ip de la ventana
        public string Ip { get; set; }
    }
}
