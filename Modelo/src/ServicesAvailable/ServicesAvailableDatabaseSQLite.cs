/*
 * Lists available services, each with an image, name and details, in ServiceAvailableTable of the
 * shared brirelin.db3 file, through one lazily created ServicesAvailableDatabase. The class has no
 * primary key, so updates and deletes match rows by Id_Service in raw SQL. Only a prior Existe
 * check keeps the same Id_Service from being inserted twice. Reads return null or false on any
 * error instead of throwing.
 */
using SQLite;
using System;
using System.IO;
using System.Linq;

namespace Modelo.ServicesAvailable
{
    public class ServicesAvailableDatabase
    {
        private static object Lock = new object();
        private static ServicesAvailableDatabase instance;
        private SQLiteConnection connection;

        public ServicesAvailableDatabase()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "brirelin.db3");
            connection = new SQLiteConnection(path, SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache | SQLiteOpenFlags.ReadWrite, true);
            connection.CreateTable<ServiceAvailableTable>();
        }

        public static ServicesAvailableDatabase GetDatabase()
        {
            try
            {
                if (instance == null)
                    instance = new ServicesAvailableDatabase();
                return instance;
            }
            catch { throw; }
        }

        public TableQuery<ServiceAvailableTable> GetAll()
        {
            // Sorted by Name; the query runs only when the caller enumerates it.
            try { return connection.Table<ServiceAvailableTable>().OrderBy(s => s.Name); }
            catch { return null; }
        }

        public ServiceAvailableTable Get(string Id_Service)
        {
            // Returns the first row with this id, or null when there is none.
            try { return connection.Table<ServiceAvailableTable>().Where(s => s.Id_Service == Id_Service).FirstOrDefault(); }
            catch { return null; }
        }

        public bool Existe(string Id_Service)
        {
            try
            {
                return connection.Table<ServiceAvailableTable>().Where(s => s.Id_Service == Id_Service).Count() > 0;
            }
            catch { return false; }
        }

        public bool Insertar(ServiceAvailableTable ServiceAvailable)
        {
            try { return connection.Insert(ServiceAvailable) > 0; }
            catch { return false; }
        }

        public bool Actualizar(ServiceAvailableTable ServiceAvailable)
        {
            try
            {
                // Every row with this Id_Service gets the new values. The method returns true even
                // if none matched.
                connection.Execute("UPDATE ServiceAvailableTable SET Img_Service = ?, Name = ?, Details = ? WHERE Id_Service = ?",
                    ServiceAvailable.Img_Service, ServiceAvailable.Name, ServiceAvailable.Details, ServiceAvailable.Id_Service);
                return true;
            }
            catch { return false; }
        }

        public bool Eliminar(ServiceAvailableTable ServiceAvailable)
        {
            try { return connection.Execute("DELETE FROM ServiceAvailableTable WHERE Id_Service = ?", ServiceAvailable.Id_Service) > 0; }
            catch { return false; }
        }
    }

    public class ServiceAvailableTable
    {
        public string Id_Service { get; set; }
        public string Img_Service { get; set; }
        public string Name { get; set; }
        public string Details { get; set; }

        /// <summary>
        /// A field rather than a property, so sqlite-net stores no column for it, and rows read
        /// back carry false.
        /// </summary>
        public bool Active = false;
    }
}
