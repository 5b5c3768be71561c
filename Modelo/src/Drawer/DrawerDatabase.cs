using SQLite;
using System;
using System.IO;
using System.Linq;

namespace Modelo.Drawer
{
    /// <summary>
    /// Side-menu entries in the shared brirelin.db3 file.
    /// </summary>
    public class DrawerDatabase
    {
        static object Lock = new object();
        //define la unica instancia
        static DrawerDatabase instance;

        SQLiteConnection connection;

        //Constructor 
        public DrawerDatabase()
        {
            var fileName = "brirelin.db3";//nombre base de datos 3
            var folderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            var databasePath = Path.Combine(folderPath, fileName);

            connection = new SQLiteConnection(databasePath, true);
            connection.CreateTable<DrawerTable>();
        }

        public static DrawerDatabase GetDatabase()
        {
            //creacion de la base de datos
            try
            {
                // One shared connection, created on first use.
                return instance != null ? instance : (instance = new DrawerDatabase());
            }
            catch
            {
                // Construction failures propagate to the caller.
                throw;
            }
        }

        //Obtener toda la lista
        public TableQuery<DrawerTable> GetAll()
        {
            try { return connection.Table<DrawerTable>().OrderBy(d => d.Codigo); }
            catch { return null; }
        }

        //Obtener una columna de la tabla si no existe devuelve null
        public DrawerTable Get(int codigo)
        {
            // Get throws when Codigo is missing; the catch returns null.
            try { return connection.Get<DrawerTable>(codigo); }
            catch { return null; }
        }

        //Existe un registro?
        public bool Existe(int codigo)
        {
            try { return connection.Table<DrawerTable>().Where(d => d.Codigo == codigo).Count() > 0; }
            catch { return false; }
        }

        //Insertar un registro
        public bool Insertar(DrawerTable drawer)
        {
            try
            {
                // A duplicate Codigo throws and returns false.
                return connection.Insert(drawer) > 0;
            }
            catch
            {
                return false;
            }
        }

        //Actualizar un registro
        public bool Actualizar(DrawerTable drawer)
        {
            try
            {
                return connection.Update(drawer) > 0;
            }
            catch
            {
                return false;
            }
        }

        //Eliminar un registro
        public bool Eliminar(DrawerTable drawer)
        {
            try
            {
                return connection.Delete(drawer) > 0;
            }
            catch
            {
                return false;
            }
        }
    }
}
