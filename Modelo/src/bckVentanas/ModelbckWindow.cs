/*
 * Stores window devices, one row per Id_Window primary key, with their home, Ip, Name,
 * Description, Rssi, Firmware and Ssid, in a table of the shared SQLite file. Callers fetch the
 * shared instance, then list by home, look up or count windows, and insert, replace, delete or
 * clear rows. ActualizarIp takes an IpTable from Modelo.Ventanas and rewrites just the Ip column.
 * Exceptions become null, 0 or false.
 */
using System;
using System.Linq;
using SQLite;
using Modelo.Ventanas;
namespace Modelo.bckVentanas
{
    public class bckVentanaDatabase
    {
        private static bckVentanaDatabase instance;
        private SQLiteConnection connection;
        private static object Lock = new object();
        public bckVentanaDatabase()
        {
            var dbPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "brirelin.db3");
            connection = new SQLiteConnection(dbPath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex);
            connection.CreateTable<bckVentanaTable>();
        }

        /// <summary>
        /// The first call builds and keeps the instance; constructor exceptions are rethrown.
        /// </summary>
        public static bckVentanaDatabase GetDatabase()
        {
            try
            {
                //create one database
                if (instance == null)
                {
                    instance = new bckVentanaDatabase();
                }
                return instance;
            }
            catch
            {
                throw;
            }
        }

        public TableQuery<bckVentanaTable> GetAll()
        {
            try
            {
                return connection.Table<bckVentanaTable>().OrderBy(v => v.Id_Window);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Unordered, unlike GetAll, which sorts by Id_Window.
        /// </summary>
        public TableQuery<bckVentanaTable> GetAllByHome(int Id_Home)
        {
            try
            {
                return this.connection.Table<bckVentanaTable>().Where(v => (v.Id_Home == Id_Home));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Get looks up by the primary key and throws when no row has that id; the catch turns that
        /// into null, so null means either missing or failed.
        /// </summary>
        public bckVentanaTable Get(string Id_Window)
        {
            try
            {
                return connection.Get<bckVentanaTable>(Id_Window);
            }
            catch
            {
                return null;
            }
        }

        public bool Existe(string Id_Window)
        {
            try
            {
                return connection.Table<bckVentanaTable>().Where(v => v.Id_Window == Id_Window).Count() > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Zero both for a home without windows and on failure.
        /// </summary>
        public int CountByHome(int Id_Home)
        {
            try
            {
                return connection.Table<bckVentanaTable>().Where(v => v.Id_Home == Id_Home).Count();
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// A second insert of the same Id_Window violates the primary key and returns false.
        /// </summary>
        public bool Insertar(bckVentanaTable Window)
        {
            try
            {
                if (connection.Insert(Window) > 0)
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
        /// <summary>
        /// Update replaces every column of the row whose Id_Window matches; with no such row
        /// nothing changes and the result is false.
        /// </summary>
        public bool Actualizar(bckVentanaTable Window)
        {
            try
            {
                if (connection.Update(Window) > 0)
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
        public bool Eliminar(bckVentanaTable Window)
        {
            try
            {
                if (connection.Delete(Window) > 0)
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
        public bool ActualizarIp(IpTable ipT)
        {
            try
            {
                // The row is matched on ipT.CodVentana, and true is returned even when no window
                // has that id.
                connection.Execute("UPDATE bckVentanaTable SET Ip= ? WHERE Id_Window= ? ", ipT.Ip, ipT.CodVentana);
                return true;
            }
            catch
            {
                return false;
            }
        }
       
        /// <summary>
        /// Returns false on an already empty table as well as on failure, because DeleteAll returns
        /// the number of deleted rows.
        /// </summary>
        public bool truncate()
        {
            try
            {
                if (connection.DeleteAll<bckVentanaTable>() > 0)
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
    }
    public class bckVentanaTable
    {
        [PrimaryKey]
        public string Id_Window { get; set; }
        public string Ip { get; set; }
        public int Id_Home { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int Rssi { get; set; }
        /// <summary>
        /// Firmware and Ssid start as null until a caller fills them.
        /// </summary>
        public string Firmware { get; set; } = null;
        public string Ssid { get; set; } = null;
        public bool SensorPush { get; set; } = false;
    }
}
