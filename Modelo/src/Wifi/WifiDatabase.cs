/*
 * Stores saved Wi-Fi networks per home in the WifiTable table of the shared brirelin.db3 file.
 * Callers get the shared instance from GetDatabase and then query by home, SSID, BSSID or name.
 * The string getters return a field of the first match, and null when nothing matches or the query
 * fails. Inserts and updates go through the library, while deletes match SSID together with home.
 */
namespace Modelo.Wifi
{
    using SQLite;
    using System;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Data access for the WifiTable rows, one SQLiteConnection per instance on the shared
    /// brirelin.db3 file.
    /// </summary>
    public class WifiDatabase
    {
        private static object Lock = new object();
        static WifiDatabase instance;
        SQLiteConnection connection;

        /// <summary>
        /// Creates WifiTable or adds columns it lacks on this connection; DateTime values are
        /// stored as ticks.
        /// </summary>
        public WifiDatabase()
        {
            var fileName = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "brirelin.db3");
            connection = new SQLiteConnection(fileName, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache, true);
            connection.CreateTable<WifiTable>();
        }

        /// <summary>
        /// The first call creates the shared WifiDatabase and later calls return that same
        /// instance and its connection.
        /// </summary>
        public static WifiDatabase GetDatabase()
        {
            try
            {
                if (instance == null)
                {
                    // Set only after the constructor succeeds; a failure is rethrown and the next
                    // call retries.
                    instance = new WifiDatabase();
                    return instance;
                }
                else
                {
                    return instance;
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Deferred query sorted by SSID; it runs when enumerated.
        /// </summary>
        public TableQuery<WifiTable> GetAll()
        {
            try
            {
                return connection.Table<WifiTable>().OrderBy(v => v.SSID);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// The home's first network. First throws when the home has none, which turns into null
        /// here.
        /// </summary>
        public WifiTable Get(int Id_Home)
        {
            try
            {
                return connection.Table<WifiTable>().Where(v => v.Id_Home == Id_Home).First();
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// All networks of the home, unordered.
        /// </summary>
        public TableQuery<WifiTable> getList(int id_home)
        {
            try
            {
                return connection.Table<WifiTable>().Where(v => v.Id_Home == id_home);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// There is no ORDER BY, so when a home has several networks, which row comes first is up
        /// to SQLite. A home with none gives null.
        /// </summary>
        public string getSsidByHome(int Id_Home)
        {
            try
            {
                return connection.Table<WifiTable>().Where(v => v.Id_Home == Id_Home).FirstOrDefault().SSID;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Pass of the home's first network, or null. This and getSsidByHome each run their own
        /// query.
        /// </summary>
        public string getPskByHome(int Id_Home)
        {
            try
            {
                return connection.Table<WifiTable>().Where(v => v.Id_Home == Id_Home).FirstOrDefault().Pass;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// SSID of the first network with this name in any home, or null.
        /// </summary>
        public string GetssidByNombre(string nombre)
        {
            try
            {
                return connection.Table<WifiTable>().Where(v => v.Name == nombre).FirstOrDefault().SSID;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// BSSID of a network in one home, or null when that SSID is unknown there.
        /// </summary>
        public string getBssid(string ssid, int id_home)
        {
            try
            {
                return connection.Table<WifiTable>().Where(v => v.SSID == ssid && v.Id_Home == id_home).FirstOrDefault().BSSID;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Matches on Name only, across all homes.
        /// </summary>
        public bool ExisteByPrimary(string Nombre)
        {
            try
            {
                return connection.Table<WifiTable>().Where(v => v.Name == Nombre).Count() > 0;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Any BSSID counts as a match here.
        /// </summary>
        public bool Existe(string SSID, int Id_Home)
        {
            try
            {
                return connection.Table<WifiTable>().Where(v => v.SSID == SSID && v.Id_Home == Id_Home).Count() > 0;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// SSID, BSSID and home must all match.
        /// </summary>
        public bool Existe(string SSID, string BSSID, int Id_Home)
        {
            try
            {
                return connection.Table<WifiTable>().Where(v => v.SSID == SSID && v.Id_Home == Id_Home && v.BSSID == BSSID).Count() > 0;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// True when the home has any saved network.
        /// </summary>
        public bool ExisteByHome(int Id_Home)
        {
            try
            {
                return connection.Table<WifiTable>().Where(v => v.Id_Home == Id_Home).Count() > 0;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// True when any home has a network with this SSID.
        /// </summary>
        public bool isActive(string SSID)
        {
            try
            {
                return connection.Table<WifiTable>().Where(v => v.SSID == SSID).Count() > 0;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// True when Insert reports a row; errors give false.
        /// </summary>
        public bool Insertar(WifiTable wifi)
        {
            try
            {
                return connection.Insert(wifi) > 0;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public bool Actualizar(WifiTable wifi)
        {
            try
            {
                return connection.Update(wifi) > 0;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public bool clearStates()
        {
            try
            {
                connection.Execute("UPDATE WifiTable SET State=?",false);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true unless Execute throws, even when no row matched.
        /// </summary>
        public bool Eliminar(WifiTable wifi)
        {
            try
            {
                // Deletes the rows with this SSID for the home of the one passed in.
                connection.Execute("DELETE FROM WifiTable WHERE SSID=? AND Id_Home=?", wifi.SSID, wifi.Id_Home);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }
    }
}
