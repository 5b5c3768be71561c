using System;
using System.IO;
using SQLite;

namespace Modelo.Globals
{
    /// <summary>
    /// Keeps the background-service state flags in the shared brirelin.db3 file.
    /// </summary>
    public class EnvironmentDatabase
    {
       static EnvironmentDatabase instance = null;
        SQLiteConnection connection;
        public EnvironmentDatabase()
        {
            string dbName = "brirelin.db3";
            string dbPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), dbName);
            connection = new SQLiteConnection(dbPath, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.SharedCache, true);
            connection.CreateTable<EnvironmentTable>();
        }

        public static EnvironmentDatabase GetDatabase()
        {
            // Failed construction is passed on to the caller, and the singleton check
            // is not thread-safe.
            try { if (instance == null) return instance = new EnvironmentDatabase(); else return instance; }
            catch { throw; }
        }
        private static object Lock = new object();

        /// <summary>
        /// Se usa para obtener todas las tablas de Environment
        /// </summary>
        /// <returns>se retornan todas las tablas Environment</returns>
        public TableQuery<EnvironmentTable> GetAll()
        {
            // The query is not run here, so errors show up when the caller enumerates it.
            try { return connection.Table<EnvironmentTable>(); }
            catch { return null; }
        }

        /// <summary>
        /// Se usa para insertar una table Environment
        /// </summary>
        /// <param name="environment"></param>
        /// <returns></returns>
        public bool Insertar(EnvironmentTable environment)
        {
            try { if (connection.Insert(environment) > 0) return true; else return false; }
            catch { return false; }
        }

        /// <summary>
        /// Se usa para actualizar una tabla Environment
        /// </summary>
        /// <param name="environment"></param>
        /// <returns></returns>
        public bool Actualizar(EnvironmentTable environment)
        {
            // EnvironmentTable has no primary key, so Update by object cannot find the row; this
            // path only returns false or throws into the catch.
            try { if (connection.Update(environment) > 0) return true; else return false; }
            catch { return false; }
        }

        /// <summary>
        /// Se usa para eliminar una fila Environment especificando el objeto
        /// </summary>
        /// <param name="environment"></param>
        /// <returns></returns>
        public bool Eliminar(EnvironmentTable environment)
        {
            // Delete by object needs a primary key as well, so this has the same limit as
            // Actualizar.
            try { if (connection.Delete(environment) > 0) return true; else return false; }
            catch { return false; }
        }

        /// <summary>
        /// Se usa para eliminar todas las filas Environment
        /// </summary>
        /// <returns></returns>
        public bool EliminarAll()
        {
            // Returns false on an empty table as well as on error.
            try { if (connection.DeleteAll<EnvironmentTable>() > 0) return true; else return false; }
            catch { return false; }
        }
    }
}
