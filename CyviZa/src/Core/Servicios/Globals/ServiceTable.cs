namespace Core.Servicios.Globals
{
    /// <summary>
    /// Entrada del catálogo de servicios; se copia en Modelo.Servicios.ServicioTable.
    /// </summary>
    public class ServiceTable
    {
        public string Id;
        public string Name;
        public string Title;
        public string Img_Service;
        public string Img_Service2;
        public bool Active;
        public bool Visible;
        public int Group;
        public int Element;
        public int Order;
        public string GroupFragment;
    }
}
