/*
 * Row type for a home, keyed by Id_Home, with owner, name, description, Active and PushSensors
 * flags, an image and two key strings.
 */
namespace Modelo.Viviendas
{
    using SQLite;

    public class ViviendaTable
    {
        [PrimaryKey]
        public int Id_Home { get; set; }
        public int Id_User { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Active { get; set; }
        public bool PushSensors { get; set; } = false;
        public string ImgHome { get; set; }
        public string HomeKey { get; set; }
        public string HexaToken { get; set; }
    }
}
