using System;
using System.IO;
using System.Linq;
using SQLite;

namespace Modelo.UpdateActions
{
    /// <summary>
    /// Shares brirelin.db3 with the other database classes and adds only UpdateActionsTable.
    /// </summary>
    public class UpdateActionsDatabase
    {

        static object Lock = new object();
        //define la unica instancia
        static UpdateActionsDatabase instance;

        SQLiteConnection connection;

        /// <summary>
        /// Constructor 
        /// </summary>
        public UpdateActionsDatabase()
        {
            var fileName = "brirelin.db3";//nombre base de datos 3
            var folderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            var databasePath = System.IO.Path.Combine(folderPath, fileName);

            connection = new SQLiteConnection(databasePath, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            connection.CreateTable<UpdateActionsTable>();
        }

        /// <summary>
        /// creacion de la base de datos
        /// </summary>
        /// <returns></returns>
        public static UpdateActionsDatabase GetDatabase()
        {

            try
            {
                // The single connection is created once and then shared.
                return instance != null ? instance : (instance = new UpdateActionsDatabase());
            }
            catch
            {
                // A constructor failure is passed on to the caller.
                throw;
            }
        }

        /// <summary>
        /// Obtener toda la lista
        /// </summary>
        /// <returns></returns>
        public TableQuery<UpdateActionsTable> GetAll()
        {
            // Ordered by Version as text, so "10" sorts before "9".
            try { return connection.Table<UpdateActionsTable>().OrderBy(v => v.Version); }
            catch { return null; }
        }

        /// <summary>
        /// Obtener una columna de la tabla si no existe devuelve null
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public UpdateActionsTable Get(string version)
        {
            // Version is not the key, so with duplicates only the first match is returned.
            try { return connection.Table<UpdateActionsTable>().Where(v => v.Version == version).FirstOrDefault(); }
            catch { return null; }
        }

        /// <summary>
        /// Rows for one user in Id_Update order; an unknown user gives an empty sequence.
        /// </summary>
        public TableQuery<UpdateActionsTable> GetByUser(int id_User)
        {
            try { return connection.Table<UpdateActionsTable>().Where(v => v.Id_User == id_User).OrderBy(v => v.Id_Update); }
            catch { return null; }
        }

        /// <summary>
        /// Existe un registro
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public bool exist(string version)
        {
            // A count of at least one means the version is stored for some user, not necessarily
            // the current one.
            try { return connection.Table<UpdateActionsTable>().Where(v => v.Version == version).Count() > 0; }
            catch { return false; }
        }

        /// <summary>
        /// Existe un registro
        /// </summary>
        /// <param name="id_user"></param>
        /// <returns></returns>
        public bool existByUser(int id_user)
        {
            try { return connection.Table<UpdateActionsTable>().Where(v => v.Id_User == id_user).Count() > 0; }
            catch { return false; }
        }

        /// <summary>
        /// Insertar un registro
        /// </summary>
        /// <param name="update"></param>
        /// <returns></returns>
        public bool insert(UpdateActionsTable update)
        {
            try
            {
                // Id_Update is a plain primary key with no auto-increment, so the caller must set
                // a unique value or Insert throws.
                return connection.Insert(update) > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Actualizar un registro
        /// </summary>
        /// <param name="update"></param>
        /// <returns></returns>
        public bool update(UpdateActionsTable update)
        {
            try
            {
                // Update matches on Id_Update, not Version.
                return connection.Update(update) > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Eliminar un registro
        /// </summary>
        /// <param name="update"></param>
        /// <returns></returns>
        public bool delete(UpdateActionsTable update)
        {
            try
            {
                // Delete matches on Id_Update; no matching row gives false.
                if (connection.Delete(update) > 0)
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        public bool delete(string version)
        {
            try
            {
                // Removes every row with this version for all users, and returns true even if none
                // matched.
                connection.Execute("DELETE FROM UpdateActionsTable WHERE version= ? ", version);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
