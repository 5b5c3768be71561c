/*
 * Links windows to rooms and homes: each row of this table in the shared SQLite file ties an
 * Id_Window to an Id_Room, Id_Home and Id_User under an auto-incremented Id_Schema. The same
 * window id may appear in several rows, so lookups by window return queries, not single rows.
 * Reads filter by home, room or window, and counts report how many links exist. Writes go either
 * by Id_Schema or by explicit SQL on window or home. Errors come back as null, 0 or false.
 */
using System;
using System.Linq;
using System.Threading;
using SQLite;
namespace Modelo.bckSchema
{
    public class bckSchemaDatabase
    {
        private static bckSchemaDatabase instance;
        private SQLiteConnection connection;
        private static object Lock = new object();
        public bckSchemaDatabase()
        {
            var dbPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "brirelin.db3");
            connection = new SQLiteConnection(dbPath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex);
            connection.CreateTable<bckSchemaTable>();
        }
        public static bckSchemaDatabase GetDatabase()
        {
            try
            {
                //create One database
                if (instance == null)
                { 
                    instance = new bckSchemaDatabase();
                }
                return instance;
            }
            catch
            {
                throw;
            }
        }
        public TableQuery<bckSchemaTable> GetAll()
        {
            try
            {
                return connection.Table<bckSchemaTable>().OrderBy(v => v.Id_Window);

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Matches room and home together; the overload below matches the room code across every
        /// home.
        /// </summary>
        public TableQuery<bckSchemaTable> GetAllByHabitacion(int Room_Code, int Id_Home)
        {
            try
            {
                return this.connection.Table<bckSchemaTable>().Where(v => (v.Id_Room == Room_Code && v.Id_Home == Id_Home));
            }
            catch
            {
                return null;
            }
        }

        public TableQuery<bckSchemaTable> GetAllByHome(int Id_Home)
        {
            try
            {
                return this.connection.Table<bckSchemaTable>().Where(v => (v.Id_Home == Id_Home));
            }
            catch
            {
                return null;
            }
        }
        public TableQuery<bckSchemaTable> GetAllByHabitacion(int Room_Code)
        {
            try
            {
                return this.connection.Table<bckSchemaTable>().Where(v => (v.Id_Room == Room_Code));
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Returns a query rather than a row, since Id_Window is not a key here; it may yield zero,
        /// one or several rows.
        /// </summary>
        public TableQuery<bckSchemaTable> Get(string Id_Window)
        {
            try
            {
                return this.connection.Table<bckSchemaTable>().Where(v => v.Id_Window == Id_Window);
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
                return connection.Table<bckSchemaTable>().Where(v => v.Id_Window == Id_Window).Count() > 0;
            }
            catch
            {
                return false;
            }
        }
        public int CountByHome(int Id_Home)
        { 
            try
            {
                // Zero both when the home has no links and when the query fails.
                return connection.Table<bckSchemaTable>().Where(v => v.Id_Home == Id_Home).Count();
            }
            catch
            {
                return 0;
            }
        }
        
        public int CountByRoom(int Id_Home, int Room_Code)
        {
            try
            {
                return connection.Table<bckSchemaTable>().Where(v => (v.Id_Home == Id_Home && v.Id_Room == Room_Code)).Count();
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// SQLite assigns Id_Schema on insert because the key is AutoIncrement.
        /// </summary>
        public bool Insertar(bckSchemaTable Schema)
        {
            try
            {
                if (connection.Insert(Schema) > 0)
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
        /// Update here and Delete in Eliminar find the row by Id_Schema, so the object must carry
        /// the key it was stored with; a value that matches no row gives false.
        /// </summary>
        public bool Actualizar(bckSchemaTable Schema)
        {
            try
            {
                if (connection.Update(Schema) > 0)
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
        /// Moves every link of the window to the given home and room at once; returns false when
        /// the window has no links or the statement fails.
        /// </summary>
        public bool update(int Id_Home, int Id_Room, string Id_Window)
        {
            try
            {
                if (connection.Execute("UPDATE bckSchemaTable SET Id_Home=?, Id_Room=? WHERE Id_Window=?", Id_Home, Id_Room, Id_Window) > 0)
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
        public bool Eliminar(bckSchemaTable Schema)
        {
            try
            {
                if (connection.Delete(Schema) > 0)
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
        /// Clearing the row in SQLITE_SEQUENCE resets the AutoIncrement counter, so the next insert
        /// gets Id_Schema 1 again instead of continuing past the deleted ids. Returns true without
        /// checking how many rows were removed.
        /// </summary>
        public bool truncate()
        {
            try
            {
                connection.Execute("DELETE FROM bckSchemaTable");
                connection.Execute("DELETE FROM SQLITE_SEQUENCE WHERE name='bckSchemaTable'");
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns false both when the home had no links and when the statement fails.
        /// </summary>
        public bool deleteHome(int Id_Home)
        {
            try
            {
                if (connection.Execute("DELETE FROM bckSchemaTable WHERE Id_Home=?", Id_Home) > 0)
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
    public class bckSchemaTable
    {
        /// <summary>
        /// AutoIncrement keeps SQLite from reusing the ids of deleted rows until truncate resets
        /// the counter.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id_Schema { get; set; }
        public int Id_Room { get; set; }
        public int Id_Home { get; set; }
        public int Id_User { get; set; }
        public string Id_Window { get; set; }
    }

}
