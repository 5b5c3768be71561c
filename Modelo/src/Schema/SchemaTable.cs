/*
 * Maps window ids to a room, home and user in SchemaTable of the shared brirelin.db3 file, through
 * one lazily created SchemaDatabase. Each row gets an auto-numbered Id_Schema. The lookup and
 * count methods filter by home, room, user or window id and return queries or counts, with null,
 * false or 0 on errors. Rows can be moved to another home and room by window id, and removed one
 * at a time, by home, or all together.
 */
using SQLite;
using System;
using System.IO;
using System.Linq;

namespace Modelo.Schema
{
    public class SchemaDatabase
    {
        private static object Lock = new object();
        private static SchemaDatabase instance;
        private SQLiteConnection connection;

        public SchemaDatabase()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "brirelin.db3");
            connection = new SQLiteConnection(path, SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache | SQLiteOpenFlags.ReadWrite, true);
            connection.CreateTable<SchemaTable>();
        }

        public static SchemaDatabase GetDatabase()
        {
            try
            {
                if (instance == null)
                    instance = new SchemaDatabase();
                return instance;
            }
            catch { throw; }
        }

        public TableQuery<SchemaTable> GetAll()
        {
            // The returned query runs only when it is enumerated, so errors at that point are not
            // caught here.
            try { return connection.Table<SchemaTable>().OrderBy(v => v.Id_Window); }
            catch { return null; }
        }

        /// <summary>
        /// Filters on room, home and user together. The one-argument overload below filters on room
        /// alone, across every home.
        /// </summary>
        public TableQuery<SchemaTable> GetAllByHabitacion(int Room_Code, int Id_Home, int Id_User)
        {
            try { return connection.Table<SchemaTable>().Where (v => v.Id_Room == Room_Code && v.Id_Home == Id_Home && v.Id_User == Id_User); }
            catch { return null; }
        }

        public TableQuery<SchemaTable> GetAllByHome(int Id_Home)
        {
            try { return connection.Table<SchemaTable>().Where(v => v.Id_Home == Id_Home); }
            catch { return null; }
        }

        public TableQuery<SchemaTable> GetAllByHabitacion(int Room_Code)
        {
            try { return connection.Table<SchemaTable>().Where(v => v.Id_Room == Room_Code); }
            catch { return null; }
        }

        public TableQuery<SchemaTable> Get(string Id_Window)
        {
            try { return connection.Table<SchemaTable>().Where(v => v.Id_Window == Id_Window); }
            catch { return null; }
        }

        public bool Existe(string Id_Window)
        {
            try
            {
                return connection.Table<SchemaTable>().Where(v => v.Id_Window == Id_Window).Count() > 0;
            }
            catch { return false; }
        }

        public int CountByHome(int Id_Home)
        {
            try
            {
                // Yields 0 both for a home without rows and on a database error.
                return connection.Table<SchemaTable>().Where(v => v.Id_Home == Id_Home).Count();
            }
            catch { return 0; }
        }

        public int CountByRoom(int Id_Home, int Room_Code)
        {
            try
            {
                return connection.Table<SchemaTable>().Where(v => v.Id_Home == Id_Home && v.Id_Room == Room_Code).Count();
            }
            catch { return 0; }
        }

        public bool Insertar(SchemaTable Schema)
        {
            try { return connection.Insert(Schema) > 0; }
            catch { return false; }
        }

        public bool Actualizar(SchemaTable Schema)
        {
            // Finds the row by Id_Schema, so the object must carry the id it was given at
            // insertion.
            try { return connection.Update(Schema) > 0; }
            catch { return false; }
        }

        public bool update(int Id_Home, int Id_Room, string Id_Window)
        {
            try {                
                // Changes every row with this window id, not just one, and returns true when at
                // least one row moved.
                return connection.Execute("UPDATE SchemaTable SET Id_Home=?, Id_Room=? WHERE Id_Window=?", Id_Home, Id_Room, Id_Window) > 0; }
            catch { return false; }
        }

        public bool Eliminar(SchemaTable Schema)
        {
            try { return connection.Delete(Schema) > 0; }
            catch { return false; }
        }

        public bool truncate()
        {
            try {
                // Clearing sqlite_sequence restarts the autoincrement. For example, after rows
                // numbered 1 to 5 are deleted, the next insert gets Id_Schema 1 instead of 6.
                connection.Execute("DELETE FROM SchemaTable");
                connection.Execute("DELETE FROM SQLITE_SEQUENCE WHERE name='SchemaTable'");
                // Returns true even when the table was already empty.
                return true;
            }
            catch { return false; }
        }

        public bool deleteHome(int Id_Home)
        {
            try {
                // Returns false when the home had no rows, as well as on error.
                return connection.Execute("DELETE FROM SchemaTable WHERE Id_Home=?", Id_Home) > 0;
            }
            catch { return false; }
        }
    }

    public class SchemaTable
    {
        /// <summary>
        /// Assigned by SQLite on insert, and sqlite-net's Insert writes it back into the passed
        /// object.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id_Schema { get; set; }
        public int Id_Room { get; set; }
        public int Id_Home { get; set; }
        public int Id_User { get; set; }
        public string Id_Window { get; set; }
    }
}
