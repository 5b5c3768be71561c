/*
 * Keeps alarm rows, each keyed by Id_Alarm and tied to a home and a user, in a SQLite table inside
 * brirelin.db3 in the personal folder. Callers reach it through GetDatabase, which builds one
 * instance; its constructor opens the connection and creates the table if it is missing, and every
 * query and write then goes through that connection. Read and write errors are caught and come
 * back as null, false or zero, so a caller cannot tell a failure from an empty result.
 */
using System;
using System.IO;
using System.Linq;
using SQLite;

namespace Modelo.Alarmas
{
    /// <summary>
    /// Stores the alarm per home and user in the shared brirelin.db3 file.
    /// </summary>
    public class AlarmaDatabase
    {

        static object Lock = new object();
        static AlarmaDatabase instance;

        SQLiteConnection connection;

        public AlarmaDatabase()
        {
            var fileName = "brirelin.db3";//nombre base de datos 3
            var folderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            var databasePath = Path.Combine(folderPath, fileName);

            // FullMutex lets the connection be used from several threads; the last argument stores
            // DateTime values as ticks.
            connection = new SQLiteConnection(databasePath, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            connection.CreateTable<AlarmaTable>();
        }

        public static AlarmaDatabase GetDatabase()
        {

            try
            {
                // One shared connection, created on first use.
                return instance != null ? instance : (instance = new AlarmaDatabase());
            }
            catch
            {
                // Construction failed; the error goes to the caller and the next call tries again.
                throw;
            }
        }

        /// <summary>
        /// The returned query runs only when the caller enumerates it, so errors raised then are
        /// not caught here.
        /// </summary>
        public TableQuery<AlarmaTable> GetAll()
        {
            try { return connection.Table<AlarmaTable>().OrderBy(e => e.Id_Home); }
            catch { return null; }
        }

        /// <summary>
        /// A home may have several alarm rows; this returns the first match, or null when none
        /// exists.
        /// </summary>
        public AlarmaTable Get(int Id_Home)
        {
            try
            {
                return connection.Table<AlarmaTable>().Where(v => v.Id_Home == Id_Home).FirstOrDefault();
            }
            catch
            {
                return null;
            }
        }

        public bool Exist(int Id_Home)
        {
            try { return connection.Table<AlarmaTable>().Where(e => e.Id_Home == Id_Home).Count() > 0; }
            catch { return false; }
        }

        public bool Exist(int Id_Home, int Id_User)
        {
            try { return connection.Table<AlarmaTable>().Where(e => e.Id_Home == Id_Home && e.Id_User == Id_User).Count() > 0; }
            catch { return false; }
        }

        public bool isActive(int Id_Alarm)
        {
            try { return connection.Table<AlarmaTable>().Where(e => e.Id_Alarm == Id_Alarm && e.Active == true).Count() > 0; }
            catch { return false; }
        }

        /// <summary>
        /// Id_Alarm is the key and is not generated, so inserting a duplicate throws and returns
        /// false.
        /// </summary>
        public bool Insertar(AlarmaTable alarma)
        {
            try
            {
                return connection.Insert(alarma) > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Actualizar and Eliminar match the row by Id_Alarm and return false when no row has that
        /// key.
        /// </summary>
        public bool Actualizar(AlarmaTable alarma)
        {
            try
            {
                return connection.Update(alarma) > 0;
            }
            catch
            {
                return false;
            }
        }

        public bool Eliminar(AlarmaTable alarma)
        {
            try
            {
                return connection.Delete(alarma) > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Removes every alarm of the home and returns true even when no row matched.
        /// </summary>
        public bool Delete(int Id_Home)
        {
            try
            {
                connection.Execute("DELETE FROM AlarmaTable WHERE Id_Home=?", Id_Home);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
