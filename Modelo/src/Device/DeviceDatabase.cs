using System;
using SQLite;
using System.IO;
using System.Linq;

namespace Modelo.Device
{
    /// <summary>
    /// Keeps network devices keyed by Bssid, grouped by Id_Home, in the shared brirelin.db3 file.
    /// </summary>
    public class DeviceDatabase
    {
        static DeviceDatabase instance = null;
        SQLiteConnection connection;
        public DeviceDatabase()
        {
            string dbName = "brirelin.db3";
            string dbPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), dbName);
            connection = new SQLiteConnection(dbPath, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.SharedCache, true);
            connection.CreateTable<DeviceTable>();
        }

        public static DeviceDatabase GetDatabase()
        {
            // Failed construction is passed on to the caller, and the singleton check
            // is not thread-safe.
            try { if (instance == null) return instance = new DeviceDatabase(); else return instance; }
            catch { throw; }
        }
        private static object Lock = new object();

        /// <summary>
        /// Se usa para retornar una tabla completa DeviceTable
        /// </summary>
        /// <returns>TableQuery<DeviceTable></returns>
        public TableQuery<DeviceTable> getAll()
        {
            try { return connection.Table<DeviceTable>().OrderBy(v => v.Bssid); }
            catch { return null; }
        }

        /// <summary>
        /// Se usa para retornar todas las filas del home
        /// </summary>
        /// <param name="Id_Home"></param>
        /// <returns>TableQuery<DeviceTable></returns>
        public TableQuery<DeviceTable> getHome(int Id_Home)
        {
            try { return connection.Table<DeviceTable>().Where(v => v.Id_Home == Id_Home); }
            catch { return null; }
        }

        /// <summary>
        /// Se usa para verificar si existe una tabla Device
        /// </summary>
        /// <param name="Ip"></param>
        /// <returns>bool</returns>
        public bool exist(string Ip)
        {
            // Checks by Ip, not by the Bssid key, so a different Bssid with the same Ip also
            // counts as existing.
            try { if (connection.Table<DeviceTable>().Where(v => v.Ip == Ip).Count() > 0) return true; return false; }
            catch { return false; }
        }

        /// <summary>
        /// Se usa para insertar una tabla Device
        /// </summary>
        /// <param name="Device"></param>
        /// <returns>bool</returns>
        public bool insert(DeviceTable Device)
        {
            // A Bssid that is already stored makes Insert throw, so this returns false.
            try { if (connection.Insert(Device) > 0) return true; return false; }
            catch { return false; }
        }

        /// <summary>
        /// Se usa para eliminar un registro de la tabla
        /// </summary>
        /// <param name="Device"></param>
        /// <returns>bool</returns>
        public bool delete(DeviceTable Device)
        {
            // Matches the row by Bssid alone; a row that is not found gives false.
            try { if (connection.Delete(Device) > 0) return true; return false; }
            catch { return false; }
        }

        /// <summary>
        /// Se usa para eliminar todos los registros de la tabla
        /// </summary>
        /// <returns>bool</returns>
        public bool truncate()
        {
            // Returns true even when the table was already empty, unlike the truncate methods in
            // the other stores.
            try { connection.Execute("DELETE FROM DeviceTable"); return true; }
            catch { return false; }
        }
    }
}
