using Core.Services.Types;

namespace Core.Servicios.Globals
{
    /// <summary>
    /// Catálogo de los servicios que puede tener una ventana, por código ("S1".."S8").
    /// GroupFragment dice qué pestaña de servicio muestra cada uno; Element es el tipo
    /// (clsTypes). S8 abre la pestaña de la cerradura y cambia los dibujos de la apertura.
    /// </summary>
    public class clsServicios
    {
        public ServiceTable getServiceElements(string Id_Service)
        {
            switch (Id_Service)
            {
                case "S1": return Service("S1", "Apertura", "drawable/services_img_apertura", true, 1, clsTypes.TYPE_SENSOR, 2, "Apertura");
                case "S2": return Service("S2", "Temperatura", "drawable/services_img_temperatura", true, 1, clsTypes.TYPE_SENSOR, 3, "Temperatura");
                case "S3": return Service("S3", "Persiana", "drawable/services_img_persiana", true, 2, clsTypes.TYPE_ACTUATOR, 1, "Persiana");
                case "S5": return Service("S5", "Motorizado", "drawable/add_services_img_motor", true, 2, clsTypes.TYPE_ACTUATOR, 0, "Motor");
                case "S6": return Service("S6", "Luz", "drawable/services_img_light", true, 1, clsTypes.TYPE_SENSOR, 4, "Light");
                case "S7": return Service("S7", "CO2", "drawable/services_img_co2", true, 1, clsTypes.TYPE_SENSOR, 5, "Co2");
                case "S8": return Service("S8", "Ventana balconera", "drawable/services_img_apertura", true, 1, clsTypes.TYPE_INFORMATION, 6, "Apertura");
                default: return null;
            }
        }

        ServiceTable Service(string Id, string Name, string Img, bool Active, int Group, int Element, int Order, string GroupFragment)
        {
            return new ServiceTable
            {
                Id = Id,
                Name = Name,
                Title = Name,
                Img_Service = Img,
                Img_Service2 = Img,
                Active = Active,
                Visible = Active,
                Group = Group,
                Element = Element,
                Order = Order,
                GroupFragment = GroupFragment
            };
        }
    }
}
