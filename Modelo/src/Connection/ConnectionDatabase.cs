using System;
using System.IO;
using System.Linq;
using SQLite;

namespace Modelo.Connection
{
    /// <summary>
    /// Holds the per-home secure-connection flag in the shared brirelin.db3 file.
    /// </summary>
    public class ConnectionDatabase
    {

        static object Lock = new object();
        //define la unica instancia
        static ConnectionDatabase instance;

        SQLiteConnection connection;

        /// <summary>
        /// Constructor 
        /// </summary>
        public ConnectionDatabase()
        {
            var fileName = "brirelin.db3";//nombre base de datos 3
            var folderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            var databasePath = Path.Combine(folderPath, fileName);

            connection = new SQLiteConnection(databasePath, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            connection.CreateTable<ConnectionTable>();
        }

        /// <summary>
        /// creacion de la base de datos
        /// </summary>
        /// <returns></returns>
        public static ConnectionDatabase GetDatabase()
        {

            try
            {
                // instance is created once and reused on later calls.
                return instance != null ? instance : (instance = new ConnectionDatabase());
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
        public TableQuery<ConnectionTable> GetAll()
        {
            try { return connection.Table<ConnectionTable>().OrderBy(v => v.Id_Home); }//Codigo de la prenda
            catch { return null; }
        }

        /// <summary>
        /// Obtener una columna de la tabla si no existe devuelve null
        /// </summary>
        /// <param name="Id_Home"></param>
        /// <returns></returns>
        public ConnectionTable Get(int Id_Home)
        {
            // ConnectionTable has no primary key, so the home is looked up with a Where query.
            try { return connection.Table<ConnectionTable>().Where(c => c.Id_Home == Id_Home).FirstOrDefault(); }
            catch { return null; }
        }

        /// <summary>
        /// Existe un registro
        /// </summary>
        /// <param name="Id_Home">Codigo de la prenda</param>
        /// <returns></returns>
        public bool Exist(int Id_Home)
        {
            // Works because it filters on the Id_Home column instead of a key.
            try { return connection.Table<ConnectionTable>().Where(v => v.Id_Home == Id_Home).Count() > 0; }
            catch { return false; }
        }

        /// <summary>
        /// Insertar un registro
        /// </summary>
        /// <param name="Connection"></param>
        /// <returns></returns>
        public bool Insertar(ConnectionTable Connection)
        {
            try
            {
                // No key, so repeated inserts for one home pile up as duplicates; check Exist
                // first.
                return connection.Insert(Connection) > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Actualizar un registro
        /// </summary>
        /// <param name="Connection"></param>
        /// <returns></returns>
        public bool Update(ConnectionTable Connection)
        {
            try
            {
                // Update and Delete by object need a primary key, which this table lacks, so both
                // go by Id_Home.
                return connection.Execute("UPDATE ConnectionTable SET Ssl=? WHERE Id_Home=?", Connection.Ssl, Connection.Id_Home) > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Eliminar un registro
        /// </summary>
        /// <param name="Connection"></param>
        /// <returns></returns>
        public bool Delete(ConnectionTable Connection)
        {
            try
            {
                return connection.Execute("DELETE FROM ConnectionTable WHERE Id_Home=?", Connection.Id_Home) > 0;
            }
            catch
            {
                return false;
            }
        }

    }
}
