/*
 * Menu entry keyed by Codigo with its text, icons for the on and off states and an int Actived
 * value.
 */
using SQLite;

namespace Modelo.Drawer
{
    public class DrawerTable
    {

        [SQLite.PrimaryKey]
        public int Codigo { get; set; }

        public string Texto { get; set; }//Texto de la vista

        public int IdResourceIcon { get; set; }//Icono de la vista
        public int IdResourceIconOff { get; set; }

        public int Actived { get; set; }

        /// <summary>
        /// Shows only Codigo, Texto and IdResourceIcon.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[DrawerTable: Codigo={0}, Texto={1}, IdResourceIcon={2}]", Codigo, Texto, IdResourceIcon);
        }
    }
}
