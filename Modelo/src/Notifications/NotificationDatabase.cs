using System;
using System.IO;
using SQLite;
using System.Linq;

namespace Modelo.Notifications
{
    /// <summary>
    /// Keeps one SQLiteConnection on the shared brirelin.db3 file, which the other stores in Modelo
    /// also open, and makes sure NotificationTable exists in it.
    /// </summary>
    public class NotificationDatabase
    {
        static NotificationDatabase instance = null;
        SQLiteConnection connection;
        public NotificationDatabase()
        {
            // Every store uses this same file name, so all their tables live in one database file
            // and a change here splits them apart.
            string dbName = "brirelin.db3";
            string dbPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), dbName);
            // SharedCache lets the several connections that open this file share one cache; the
            // last argument keeps DateTime values stored as ticks.
            connection = new SQLiteConnection(dbPath, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.SharedCache, true);
            // CreateTable creates the table when it is missing and adds new columns to an existing
            // one, so it is run on every construction.
            connection.CreateTable<NotificationTable>();
        }

        public static NotificationDatabase GetDatabase()
        {
            // If construction throws, the catch passes the exception on to the caller, and the
            // next call tries again.
            try
            {
                // The null check and the assignment are not locked, so two threads arriving
                // together can each build their own instance.
                if (instance == null)
                    return instance = new NotificationDatabase();
                else
                    return instance;
            }
            catch { throw; }
        }
        private static object Lock = new object();

        /// <summary>
        /// Se usa para obtener todos los datos de la tabla NotificationTable
        /// </summary>
        /// <returns>TableQuery<NotificationTable></returns>
        public TableQuery<NotificationTable> GetAll()
        {
            // The query is lazy, so a database error appears when the caller enumerates the
            // result, not inside this try.
            try { return connection.Table<NotificationTable>().OrderBy(v => v.Id_User); }
            catch { return null; }
        }

        /// <summary>
        /// Se usa para verificar si el id del usuario existe en el registro
        /// </summary>
        /// <param name="Id_User"></param>
        /// <returns>bool</returns>
        public bool GetAllUser(int Id_User)
        {
            // Returns true when at least one row has this Id_User; it does the same query as
            // Exist.
            try { if (connection.Table<NotificationTable>().Where(v => v.Id_User == Id_User).Count() > 0) return true; return false; }
            catch { return false; }
        }

        /// <summary>
        /// Se usa para verificar si el id del usuario existe en el registro
        /// </summary>
        /// <param name="Id_User"></param>
        /// <returns>bool</returns>
        public bool Exist(int Id_User)
        {
            try { if (connection.Table<NotificationTable>().Where(v => v.Id_User == Id_User).Count() > 0) return true; return false; }
            catch { return false; }
        }

        /// <summary>
        /// Se usa para Insertar un dispositivo al registro
        /// </summary>
        /// <param name="register"></param>
        /// <returns>bool</returns>
        public bool Insertar(NotificationTable register)
        {
            // NotificationTable has no primary key, so inserting the same Id_User twice leaves two
            // rows and nothing stops duplicates.
            try { if (connection.Insert(register) > 0) return true; return false; }
            catch { return false; }
        }

        /// <summary>
        /// Se usa para actualizar el device token de un dispositivo
        /// </summary>
        /// <param name="register"></param>
        /// <returns>bool</returns>
        public bool Actualizar(NotificationTable register)
        {
            try
            {
                // Changes the token on every row with this Id_User and returns true even when no
                // row matched.
                connection.Execute("UPDATE NotificationTable SET Device_Token=? WHERE Id_User=?", register.Device_Token, register.Id_User);
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Se usa para actualizar todas las propiedades de un dispositivo en la tabla NotificationTable
        /// </summary>
        /// <param name="register"></param>
        /// <returns></returns>
        public bool ActualizarAllProperties(NotificationTable register)
        {
            try
            {
                // Also returns true when no row has this Id_User, so callers cannot use the result
                // to tell update from insert.
                connection.Execute("UPDATE NotificationTable SET Device_Token=?, Version=?, Env=? WHERE Id_User=?", register.Device_Token, register.Version, register.Env, register.Id_User);
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Se usa para eliminar un dispositivo del registro
        /// </summary>
        /// <param name="register"></param>
        /// <returns>bool</returns>
        public bool Eliminar(NotificationTable register)
        {
            try
            {
                // Only the row whose Id_User and Device_Token both match is removed; true does not
                // mean a row was deleted.
                connection.Execute("DELETE FROM NotificationTable WHERE Id_User=? AND Device_Token=?", register.Id_User, register.Device_Token);
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Se usa para eliminar todas las filas de datos de Id_User de la tabla Notification
        /// </summary>
        /// <returns>bool</returns>
        public bool Eliminar(int Id_User)
        {
            try
            {
                connection.Execute("DELETE FROM NotificationTable WHERE Id_User=?", Id_User);
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Se usa para eliminar todas las filas de datos de la tabla Notification
        /// </summary>
        /// <returns>bool</returns>
        public bool truncate()
        {
            // Returns false when the table was already empty, even though nothing went wrong.
            try { if (connection.DeleteAll<NotificationTable>() > 0) return true; return false; }
            catch { return false; }
        }
    }
}
