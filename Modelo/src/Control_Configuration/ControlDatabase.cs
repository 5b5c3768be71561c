using SQLite;
using System;
using System.IO;
using System.Linq;

namespace Modelo.Control_Configuration
{
    /// <summary>
    /// Links users to homes in the shared brirelin.db3 file.
    /// </summary>
    public class ControlDatabase
    {
        static object Lock = new object();
        //define la unica instancia
        static ControlDatabase instance;

        SQLite.SQLiteConnection connection;

        //Constructor 
        public ControlDatabase()
        {
            var fileName = "brirelin.db3";//nombre base de datos 3
            var folderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            var databasePath = Path.Combine(folderPath, fileName);

            connection = new SQLiteConnection(databasePath, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            connection.CreateTable<ControlTable>();
        }

        public static ControlDatabase GetDatabase()
        {
            //creacion de la base de datos
            try
            {
                // One shared connection, created on first use.
                return instance != null ? instance : (instance = new ControlDatabase());
            }
            catch
            {
                // Pass the failure on to the caller.
                throw;
            }
        }

        //Obtener toda la lista 
        public TableQuery<ControlTable> GetAll()
        {
            try { return connection.Table<ControlTable>().OrderBy(v => v.Id_Home); }
            catch { return null; }
        }

        //Obtener una columna de la tabla si no existe devuelve null
        public ControlTable Get(string Id_Window)
        {
            // ControlTable has no primary key, so Get by key throws and this always returns null.
            try { return connection.Get<ControlTable>(Id_Window); }
            catch { return null; }
        }

        //Existe un registro?
        public bool Existe(int Id_User, int Id_Home)
        {
            // The user-home pair is the only way to identify a row here.
            try { return connection.Table<ControlTable>().Where(v => v.Id_User == Id_User && v.Id_Home == Id_Home).Count() > 0; }
            catch { return false; }
        }

        //Insertar un registro
        public bool Insertar(ControlTable Control)
        {
            try
            {
                // No key means duplicates are accepted, so check Existe first to keep one row per
                // pair.
                return connection.Insert(Control) > 0;
            }
            catch
            {
                return false;
            }
        }

        //Actualizar un registro
        public bool Actualizar(ControlTable Control)
        {
            try
            {
                // Update needs a primary key, which ControlTable lacks, so it throws and returns
                // false.
                return connection.Update(Control) > 0;
            }
            catch
            {
                return false;
            }
        }

        //Eliminar un registro
        public bool Eliminar(ControlTable Control)
        {
            try
            {
                // Deletes by the user-home pair because there is no key; every duplicate goes too.
                connection.Execute("DELETE FROM ControlTable WHERE Id_Home=? AND Id_User=?", Control.Id_Home, Control.Id_User);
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
                // Zero rows deleted on an empty table returns false although nothing failed.
                return connection.DeleteAll<ControlTable>() > 0;
            }
            catch
            {
                return false;
            }
        }
    }
}
