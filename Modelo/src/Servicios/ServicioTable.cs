/*
 * Row type for a service shown in a window, with room and home links, two images, order and
 * grouping fields, and int flags such as Activo and Reverse.
 */
namespace Modelo.Servicios
{
    using SQLite;
    public class ServicioTable
    {
        public string Id_Service { get; set; }
        public string Id_Window { get; set; }
        public int Room_Code { get; set; }
        public int Id_Home { get; set; }
        public string Img_Servicio { get; set; }
        public string Img2_Servicio { get; set; }
        public string Nombre_Servicio { get; set; }
        public int Activo { get; set; }
        public int Visible { get; set; }
        public int Grupo { get; set; }
        public string Id { get; set; }
        public int Element { get; set; }
        public string Title { get; set; }
        public int Orden { get; set; }
        public string GroupFragment { get; set; }
        /// <summary>
        /// Read as a flag by isReverse, which accepts only 1.
        /// </summary>
        public int Reverse { get; set; }
    }
}
