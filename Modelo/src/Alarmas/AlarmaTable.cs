/*
 * Row of one alarm: its key, the home and user it belongs to, an on/off flag and a PIN.
 */
namespace Modelo.Alarmas
{
    public class AlarmaTable
    {

        [SQLite.PrimaryKey]
        public int Id_Alarm { get; set; }

        public int Id_Home { get; set; }

        public bool Active { get; set; }

        public int Id_User { get; set; }

        public string Pin { get; set; }
    }
}
