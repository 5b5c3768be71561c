using System;
using System.IO;
using System.Linq;
using SQLite;

namespace Modelo.Ifjj
{
    /// <summary>
    /// Stores the session per window in the shared brirelin.db3 file.
    /// </summary>
    public class IfjjDatabase
    {
        static object Lock = new object();
        //define la unica instancia
        static IfjjDatabase instance;

        SQLite.SQLiteConnection connection;

        //Constructor 
        public IfjjDatabase()
        {
            var fileName = "brirelin.db3";//nombre base de datos 3
            var folderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            var databasePath = Path.Combine(folderPath, fileName);

            connection = new SQLiteConnection(databasePath, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            connection.CreateTable<IfjjTable>();
        }

        public static IfjjDatabase GetDatabase()
        {
            //creacion de la base de datos
            try
            {
                // One shared connection, created on first use.
                return instance != null ? instance : (instance = new IfjjDatabase());
            }
            catch
            {
                // A constructor failure is passed on to the caller.
                throw;
            }
        }

        //Obtener toda la lista 
        public TableQuery<IfjjTable> GetAll()
        {
            try { return connection.Table<IfjjTable>().OrderBy(v => v.Id_Window); }
            catch { return null; }
        }

        //Obtener una columna de la tabla si no existe devuelve null
        public IfjjTable Get(string Id_Window)
        {
            // Get throws when the Id_Window is missing, so null here means not found or error.
            try { return connection.Get<IfjjTable>(Id_Window); }
            catch { return null; }
        }

        //Existe un registro?
        public bool Existe(string Id_Window)
        {
            try { return connection.Table<IfjjTable>().Where(v => v.Id_Window == Id_Window).Count() > 0; }
            catch { return false; }
        }

        //Insertar un registro
        public bool Insertar(IfjjTable Ifjj)
        {
            try
            {
                // Insert throws if the Id_Window already exists, giving false; use Actualizar for
                // an existing window.
                return connection.Insert(Ifjj) > 0;
            }
            catch
            {
                return false;
            }
        }

        //Actualizar un registro
        public bool Actualizar(IfjjTable Ifjj)
        {
            try
            {
                // Matches on Id_Window; an unknown window returns false.
                return connection.Update(Ifjj) > 0;
            }
            catch
            {
                return false;
            }
        }

        //Eliminar un registro
        public bool Eliminar(IfjjTable Ifjj)
        {
            try
            {
                return connection.Delete(Ifjj) > 0;
            }
            catch
            {
                return false;
            }
        }

        //Eliminar Todos los registros
        public bool truncate()
        {
            try
            {
                // An empty table gives false, not an error.
                return connection.DeleteAll<IfjjTable>() > 0;
            }
            catch
            {
                return false;
            }
        }
    }
}
