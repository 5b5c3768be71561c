using SQLite;
using System;
using System.IO;
using System.Linq;

namespace Modelo.Ventanas
{
    /// <summary>
    /// Every database class opens its own connection to the same brirelin.db3 file and creates only
    /// its own table there, so one file holds all tables.
    /// </summary>
    public class VentanaDatabase
    {
        static object Lock = new object();
        //define la unica instancia
        static VentanaDatabase instance;

        SQLite.SQLiteConnection connection;

        //Constructor 
        public VentanaDatabase()
        {
            var fileName = "brirelin.db3";//nombre base de datos 3
            var folderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            var databasePath = Path.Combine(folderPath, fileName);

            // The trailing true stores DateTime values as ticks; every connection to the shared
            // file has to agree on this.
            connection = new SQLiteConnection(databasePath, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            // CreateTable adds a missing table or missing columns and leaves existing rows in
            // place, so it runs on every construction.
            connection.CreateTable<VentanaTable>();
        }

        public static VentanaDatabase GetDatabase()
        {
            //creacion de la base de datos
            try
            {
                // The first call builds the instance; later calls reuse it and its connection.
                return instance != null ? instance : (instance = new VentanaDatabase());
            }
            catch
            {
                // A constructor failure is passed on to the caller.
                throw;
            }
        }

        //Obtener toda la lista 
        public TableQuery<VentanaTable> GetAll()
        {
            // The query runs lazily when enumerated, so errors raised then escape this catch.
            try { return connection.Table<VentanaTable>().OrderBy(v => v.Id_Window); }
            catch { return null; }
        }

        //Obtener toda la lista de ventanas de una prenda
        public TableQuery<VentanaTable> GetAllByHome(int Id_Home)
        {
            // Returns an empty sequence, not null, when the home has no windows.
            try { return connection.Table<VentanaTable>().Where(v => v.Id_Home == Id_Home); }
            catch { return null; }
        }

        //Obtener una columna de la tabla si no existe devuelve null
        public VentanaTable Get(string Id_Window)
        {
            // Get throws when no row matches; the catch turns that into null.
            try { return connection.Get<VentanaTable>(Id_Window); }
            catch { return null; }
        }

        //Existe un registro?
        public bool Existe(string Id_Window)
        {
            try { return connection.Table<VentanaTable>().Where(v => v.Id_Window == Id_Window).Count() > 0; }
            catch { return false; }
        }

        //Contar los registros de una prenda
        public int CountByHome(int Id_Home)
        {
            try { return connection.Table<VentanaTable>().Where(v => v.Id_Home == Id_Home).Count(); }
            catch { return 0; }
        }

        //Insertar un registro
        public bool Insertar(VentanaTable Window)
        {
            try
            {
                // Insert throws on a duplicate Id_Window primary key, which comes back here as
                // false.
                return connection.Insert(Window) > 0;
            }
            catch
            {
                return false;
            }
        }

        //Actualizar un registro
        public bool Actualizar(VentanaTable Window)
        {
            try
            {
                // Update matches on Id_Window; a row that is not stored gives zero and false.
                return connection.Update(Window) > 0;
            }
            catch
            {
                return false;
            }
        }

        //Eliminar un registro
        public bool Eliminar(VentanaTable Window)
        {
            try
            {
                return connection.Delete(Window) > 0;
            }
            catch
            {
                return false;
            }
        }

        //Actualizar solo la IP de un registro
        public bool ActualizarIp(IpTable ipT)
        {
            try
            {
                // Only Ip changes; true is returned even when no row has that Id_Window.
                connection.Execute("UPDATE VentanaTable SET Ip= ? WHERE Id_Window= ? ", ipT.Ip, ipT.CodVentana);
                return true;
            }
            catch
            {
                return false;
            }
        }

        //Eliminar Todos los registros de una prenda
        public bool deleteHome(int Id_Home)
        {
            try
            {
                // Returns true even if the home had no windows.
                connection.Execute("DELETE FROM VentanaTable WHERE Id_Home=?", Id_Home);
                return true;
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
                // On an empty table zero rows are deleted, so this returns false although nothing
                // failed.
                return connection.DeleteAll<VentanaTable>() > 0;
            }
            catch
            {
                return false;
            }
        }
    }
}
