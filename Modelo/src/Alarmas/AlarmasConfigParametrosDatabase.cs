/*
 * Stores alarm threshold settings, one row per Codigo, in the same brirelin.db3 file. GetDatabase
 * builds a single instance whose constructor opens the connection with the library's default open
 * flags and creates the table if needed. All reads and writes then use that connection. Failures
 * are caught and returned as null or false.
 */
using System;
using System.IO;
using System.Linq;
using SQLite;

namespace Modelo.Alarmas
{
    public class AlarmasConfigParametrosDatabase
    {

        static object Lock = new object();
        static AlarmasConfigParametrosDatabase instance;

        SQLiteConnection connection;

        public AlarmasConfigParametrosDatabase()
        {
            var fileName = "brirelin.db3";//nombre base de datos 3
            var folderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            var databasePath = Path.Combine(folderPath, fileName);

            // The second argument stores DateTime values as ticks.
            connection = new SQLiteConnection(databasePath, true);
            connection.CreateTable<AlarmasConfigParametrosTable>();
        }

        public static AlarmasConfigParametrosDatabase GetDatabase()
        {

            try
            {
                // Builds the shared instance and connection once and reuses it afterwards.
                return instance != null ? instance : (instance = new AlarmasConfigParametrosDatabase());
            }
            catch
            {
                // Opening failed; the error goes back to the caller.
                throw;
            }
        }

        /// <summary>
        /// Looks up with a Where query and returns null when no row has the given Codigo.
        /// </summary>
        public AlarmasConfigParametrosTable Get(int codigo)
        {
            try { return connection.Table<AlarmasConfigParametrosTable>().Where(aca => aca.Codigo == codigo).FirstOrDefault(); }
            catch { return null; }
        }

        public bool Existe(int codigo)
        {
            try { return connection.Table<AlarmasConfigParametrosTable>().Where(aca => aca.Codigo == codigo).Count() > 0; }
            catch { return false; }
        }

        /// <summary>
        /// Codigo is the key, so inserting an existing code fails and returns false; use Actualizar
        /// for it.
        /// </summary>
        public bool Insertar(AlarmasConfigParametrosTable alarmaConfigAlarma)
        {
            try
            {
                return connection.Insert(alarmaConfigAlarma) > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Actualizar and Eliminar match the row by Codigo and return false when no row was
        /// affected.
        /// </summary>
        public bool Actualizar(AlarmasConfigParametrosTable alarmaConfigAlarma)
        {
            try
            {
                return connection.Update(alarmaConfigAlarma) > 0;
            }
            catch
            {
                return false;
            }
        }

        public bool Eliminar(AlarmasConfigParametrosTable alarmaConfigAlarma)
        {
            try
            {
                return connection.Delete(alarmaConfigAlarma) > 0;
            }
            catch
            {
                return false;
            }
        }
    }
}
