/*
 * Row type for a room: its id, the user and home it belongs to, name, description, an alarm flag
 * and a SensorPush flag that starts false.
 */
namespace Modelo.Habitaciones
{
    using SQLite;

    public class HabitacionTable
    {
        public int Id_Room { get; set; }
        public int Id_User { get; set; }
        public int Id_Home { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Alarm { get; set; }
        public bool SensorPush { get; set; } = false;

    }
}
