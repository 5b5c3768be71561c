/*
 * Keeps room records per home and user in a table of the shared SQLite file that declares no
 * primary key. Rows are identified by the pair Id_Home and Id_Room. Insertar refuses a pair that
 * Exist already finds, and updates and deletes use explicit SQL on that pair. Queries filter by
 * home, user, name or alarm flag, and GetAutonumerico derives the next room code from the highest
 * stored one. Read failures return null or 0, and writes return false.
 */
using System;
using System.Linq;
using System.Threading;
using SQLite;
namespace Modelo.bckHabitaciones
{
    public class bckHabitacionDatabase
    {
        private static bckHabitacionDatabase instance;
        private SQLiteConnection connection;
        private static object Lock = new object();
        public bckHabitacionDatabase()
        {
            var dbPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "brirelin.db3");
            connection = new SQLiteConnection(dbPath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex);
            connection.CreateTable<bckHabitacionTable>();
        }

        /// <summary>
        /// Hands back the one stored instance, creating it and its table on the first call;
        /// constructor exceptions propagate.
        /// </summary>
        public static bckHabitacionDatabase GetDatabase()
        {
            try
            {
                //create One database
                if (instance == null)
                {
                    instance = new bckHabitacionDatabase();
                }
                return instance;
            }
            catch
            {
                throw;
            }
        }
        public TableQuery<bckHabitacionTable> GetAll()
        {
            try
            {
                return connection.Table<bckHabitacionTable>().OrderBy(h => h.Id_Room);
            }
            catch
            {
                return null;
            }
        }

       

        public TableQuery<bckHabitacionTable> GetAllAlarms(int Id_Home, int Id_User)
        {
            try
            {
                return this.connection.Table<bckHabitacionTable>().Where(h => (h.Alarm == true) && h.Id_Home == Id_Home && h.Id_User == Id_User).OrderBy(v => v.Id_Room);
            }
            catch
            {
                return null;
            }
        }






        public TableQuery<bckHabitacionTable> GetAllSinGenerica()
        {
            try
            {
                return connection.Table<bckHabitacionTable>().Where(h => h.Id_Room != 999999).OrderBy(v => v.Id_Room);
            }
            catch
            {
                return null;
            }
        }

        public TableQuery<bckHabitacionTable> GetAllByVivienda(int Id_Home, int Id_User)
        {
            try
            {
                // Unordered, so rows arrive in whatever order SQLite returns them.
                return this.connection.Table<bckHabitacionTable>().Where(h => h.Id_Home == Id_Home && h.Id_User == Id_User);
            }
            catch
            {
                return null;
            }
        }
        public string getName(int Room_Code)
        {
            try
            {
                // Matches on room code alone, across all homes. With no match, FirstOrDefault
                // gives null, reading Name throws, and the catch returns null. With duplicates,
                // the first row the query yields is used.
                return this.connection.Table<bckHabitacionTable>().Where(h => h.Id_Room == Room_Code).FirstOrDefault().Name;
            }
            catch
            {
                return null;
            }

        }
        public TableQuery<bckHabitacionTable> getRoomAlarm()
        {
            try
            {
                // Returns alarm rooms from every home and user, unordered.
                return this.connection.Table<bckHabitacionTable>().Where(h => h.Alarm == true);
            }
            catch
            {
                return null;
            }
        }
        public bckHabitacionTable Get(int Room_Code)
        {
            try
            {
                // Only the room code is matched, so when the same code exists in several homes the
                // row returned is whichever comes first; the result is null when there is none.
                return connection.Table<bckHabitacionTable>().Where(h => h.Id_Room == Room_Code).FirstOrDefault();
            }
            catch
            {
                return null;
            }
        }

        public int GetCodigoByNombre(string Name)
        {
            try
            {
                // With no room of that name, the null row throws on Id_Room and the method returns
                // 0; duplicate names give the first row found.
                return this.connection.Table<bckHabitacionTable>().Where(h => h.Name == Name).FirstOrDefault().Id_Room;

            }
            catch
            {
                return 0;
            }
        }

        public bool Exist(int Room_Code, int Id_Home)
        {
            try
            {
                return connection.Table<bckHabitacionTable>().Where(h => h.Id_Room == Room_Code && h.Id_Home == Id_Home).Count() > 0;
            }
            catch
            {
                return false;
            }
        }

        public bool ExistenHabitaciones(int Id_Home)
        {
            try
            {
                return connection.Table<bckHabitacionTable>().Where(h => h.Id_Home == Id_Home).Count() > 0;
            }
            catch
            {
                return false;
            }
        }
        public bool Insertar(bckHabitacionTable Room)
        {
            try
            {
                // Exist checks the same Id_Room and Id_Home pair, so a repeat of an existing pair
                // returns false without writing; the check and the insert are separate statements.
                if (!Exist(Room.Id_Room, Room.Id_Home))
                {
                    if (connection.Insert(Room) > 0)
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }
        public bool activateAlarm(int Id_Home, int Id_Room)
        {
            try
            {
                // Returns true after the statement runs, whether or not any room matched.
                connection.Execute("UPDATE bckHabitacionTable SET Alarm=true WHERE Id_Home=? AND Id_Room=?", Id_Home, Id_Room);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool Actualizar(bckHabitacionTable Room)
        {
            try
            {
                // Id_User and SensorPush are not written. The row is found by Id_Home and Id_Room,
                // so changing either on the object targets a different row instead of moving this
                // one.
                connection.Execute("UPDATE bckHabitacionTable SET Name=?, Description=?, Alarm=? WHERE Id_Home=? AND Id_Room=?", Room.Name, Room.Description, Room.Alarm, Room.Id_Home, Room.Id_Room);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Uses the room code from the object but the home id from the separate argument, so
        /// Room.Id_Home is ignored; returns true even when nothing is deleted.
        /// </summary>
        public bool Eliminar(bckHabitacionTable Room, int Id_Home)
        {
            try
            {
                connection.Execute("DELETE FROM bckHabitacionTable WHERE Id_Room=? AND Id_Home=?", Room.Id_Room, Id_Home);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Runs the same delete as Eliminar, taking both keys directly.
        /// </summary>
        public bool Deletear(int Id_Room, int Id_Home)
        {
            try
            {
                connection.Execute("DELETE FROM bckHabitacionTable WHERE Id_Room=? AND Id_Home=?", Id_Room, Id_Home);
                return true;
            }
            catch
            {
                return false;
            }
        }
        public int GetAutonumerico()
        {
            // The next code is the highest code other than 999999, plus one. For example, codes 1,
            // 4 and 999999 give 5. With no such rows the highest code counts as 0, so the result is 1.
            return (this.connection.Table<bckHabitacionTable>().Where(h => h.Id_Room != 999999).OrderByDescending(h => h.Id_Room).FirstOrDefault()?.Id_Room ?? 0) + 1;
        }
       
        /// <summary>
        /// Returns false when the table was already empty as well as on failure.
        /// </summary>
        public bool truncate()
        {
            try
            {
                if (connection.DeleteAll<bckHabitacionTable>() > 0)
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
    public class bckHabitacionTable
    {
        public int Id_Room { get; set; }
        public int Id_User { get; set; }
        public int Id_Home { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Alarm { get; set; }
        /// <summary>
        /// Defaults to false for new rows, and neither update path changes it.
        /// </summary>
        public bool SensorPush { get; set; } = false;
    }

}
