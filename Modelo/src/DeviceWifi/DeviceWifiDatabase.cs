using System;
using SQLite;
using System.IO;
using System.Linq;

namespace Modelo.DeviceWifi
{
    /// <summary>
    /// Keeps Wi-Fi devices keyed by Device_Id, grouped by Id_Home, in the shared brirelin.db3 file.
    /// </summary>
    public class DeviceWifiDatabase
    {
        static DeviceWifiDatabase instance = null;
        SQLiteConnection connection;
        public DeviceWifiDatabase()
        {
            string dbName = "brirelin.db3";
            string dbPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), dbName);
            connection = new SQLiteConnection(dbPath, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.SharedCache, true);
            connection.CreateTable<DeviceWifiTable>();
        }

        public static DeviceWifiDatabase GetDatabase()
        {
            // Failed construction is passed on to the caller, and the singleton check
            // is not thread-safe.
            try { if (instance == null) return instance = new DeviceWifiDatabase(); else return instance; }
            catch { throw; }
        }
        private static object Lock = new object();

        /// <summary>
        /// Se usa para retornar todas las tablas DeviceWifiTable
        /// </summary>
        /// <returns>TableQuery<DeviceWifiTable></returns>
        public TableQuery<DeviceWifiTable> GetAll()
        {
            // The query is lazy, so errors appear when the caller enumerates it, not in this
            // catch.
            try { return connection.Table<DeviceWifiTable>().OrderBy(v => v.Device_Id); }
            catch { return null; }
        }

        /// <summary>
        /// Se usa para retornar todos los dispositivos del home
        /// </summary>
        /// <returns>TableQuery<DeviceWifiTable></returns>
        public TableQuery<DeviceWifiTable> Get(int id_home)
        {
            // This overload takes the home id; the string overload looks up one device.
            try { return connection.Table<DeviceWifiTable>().Where(v => v.Id_Home == id_home); }
            catch { return null; }
        }

        /// <summary>
        /// Se usa para retornar un dispositivo
        /// </summary>
        /// <returns>Object <DeviceWifiTable></returns>
        public DeviceWifiTable Get(string device_id)
        {
            // Returns null both when no device matches and when the query fails.
            try { return connection.Table<DeviceWifiTable>().Where(v => v.Device_Id == device_id).FirstOrDefault(); }
            catch { return null; }
        }

        /// <summary>
        /// Se usa para verificar si existe una tabla DeviceWifi
        /// </summary>
        /// <param name="device_id"></param>
        /// <returns>bool</returns>
        public bool exist(string device_id)
        {
            try { if (connection.Table<DeviceWifiTable>().Where(v => v.Device_Id == device_id).Count() > 0) return true; else return false; }
            catch { return false; }
        }

        /// <summary>
        /// Se usa para insertar una tabla DeviceWifi
        /// </summary>
        /// <param name="device_wifi"></param>
        /// <returns>bool</returns>
        public bool insert(DeviceWifiTable device_wifi)
        {
            // Device_Id is the primary key, so inserting an id that already exists throws and this
            // returns false.
            try { if (connection.Insert(device_wifi) > 0) return true; else return false; }
            catch { return false; }
        }

        /// <summary>
        /// Se usa para actualizar un registro de una tabla DeviceWifi
        /// </summary>
        /// <param name="device_wifi"></param>
        /// <returns>bool</returns>
        public bool update(DeviceWifiTable device_wifi)
        {
            // Matches the row by Device_Id and returns false when no row has that id.
            try { if (connection.Update(device_wifi) > 0) return true; else return false; }
            catch { return false; }
        }

        /// <summary>
        /// Se usa para eliminar un registro de una tabla DeviceWifi
        /// </summary>
        /// <param name="device_wifi"></param>
        /// <returns></returns>
        public bool delete(DeviceWifiTable device_wifi)
        {
            try { if (connection.Delete(device_wifi) > 0) return true; else return false; }
            catch { return false; }
        }

        /// <summary>
        /// Se usa para eliminar todas las filas del home
        /// </summary>
        /// <param name="id_home"></param>
        /// <returns></returns>
        public bool delete(int id_home)
        {
            // Returns true even when the home had no rows.
            try { connection.Execute("DELETE FROM DeviceWifiTable WHERE Id_Home= ? ", id_home); return true; }
            catch { return false; }
        }
    }
}
