/*
 * Reads and writes room rows in the HabitacionTable table of the brirelin.db3 file in the personal
 * folder. It does this through one SQLiteConnection held by a shared instance that is created on
 * first use. Callers get that instance from GetDatabase. The query methods return deferred
 * TableQuery objects or single values, and the write methods mostly run parameterized SQL keyed on
 * a room id together with a home id. Most methods catch failures and turn them into null, 0, false
 * or, for getAlarm, true. ViviendaDatabase.Eliminar calls into this class while deleting a home.
 */
namespace Modelo.Habitaciones
{
    using SQLite;
    using System;
    using System.IO;
    using System.Linq;
    public class HabitacionDatabase
    {
        private static object Lock = new object();
        static HabitacionDatabase instance;
        SQLiteConnection connection;

        /// <summary>
        /// Opens its own connection on the shared file, creating the file if needed, then creates
        /// the HabitacionTable table or adds any columns it lacks. The third argument makes
        /// DateTime values be stored as ticks. Calling this constructor directly, instead of going
        /// through GetDatabase, opens a further connection.
        /// </summary>
        public HabitacionDatabase()
        {
            var fileName = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "brirelin.db3");
            connection = new SQLiteConnection(fileName, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache, true);
            connection.CreateTable<HabitacionTable>();
        }

        /// <summary>
        /// The field is assigned only after the constructor returns. If opening the file throws,
        /// the exception is rethrown, instance stays null and the next call tries again.
        /// </summary>
        public static HabitacionDatabase GetDatabase()
        {
            try
            {
                if (instance == null)
                {
                    return instance = new HabitacionDatabase();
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
        /// The query is deferred: it runs when the caller enumerates it, so errors at that point
        /// reach the caller and not this catch. Rows come in ascending Id_Room order.
        /// </summary>
        public TableQuery<HabitacionTable> GetAll()
        {
            try
            {
                return connection.Table<HabitacionTable>().OrderBy(h=> h.Id_Room);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Rooms with Alarm set for one home and one user, ordered by room id.
        /// </summary>
        public TableQuery<HabitacionTable> GetAllAlarms(int Id_Home,int Id_User)
        {
            try
            {
                return connection.Table<HabitacionTable>().Where(h => h.Alarm == true && h.Id_Home == Id_Home && h.Id_User == Id_User).OrderBy(v => v.Id_Room);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Every room except the one with id 999999, ordered by room id; GetAutonumerico skips the
        /// same id.
        /// </summary>
        public TableQuery<HabitacionTable> GetAllSinGenerica()
        {
            try
            {
                return connection.Table<HabitacionTable>().Where(h=> h.Id_Room != 999999).OrderBy(v => v.Id_Room);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Unordered rooms of one home and user; ViviendaDatabase.Eliminar walks this list when a
        /// home is deleted.
        /// </summary>
        public TableQuery<HabitacionTable> GetAllByVivienda(int Id_Home,int Id_User)
        {
            try
            {
                return connection.Table<HabitacionTable>().Where(h => h.Id_Home == Id_Home && h.Id_User == Id_User);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Matches on room and home only, not on user. When nothing matches, FirstOrDefault yields
        /// null, reading Name throws, and the catch returns null.
        /// </summary>
        public String getName(int Id_Home,int Room_Code)
        {
            try
            {
                return connection.Table<HabitacionTable>().Where(h => h.Id_Room==Room_Code && h.Id_Home==Id_Home).FirstOrDefault().Name;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Rooms with Alarm set across every home and user, unordered.
        /// </summary>
        public TableQuery<HabitacionTable> getRoomAlarm()
        {
            try
            {
                return connection.Table<HabitacionTable>().Where(h => h.Alarm == true );
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Key lookup by room id alone; any exception from it yields null.
        /// </summary>
        public HabitacionTable Get(int Room_Code)
        {
            try
            {
                return connection.Get<HabitacionTable>(Room_Code);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Room id of the first room with this exact name in any home. When none matches, the null
        /// row makes reading Id_Room throw, so the result is 0.
        /// </summary>
        public int GetCodigoByNombre(String Name)
        {
            try
            {
                return connection.Table<HabitacionTable>().Where(h => h.Name == Name).FirstOrDefault().Id_Room;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// A missing room, or any other failure, gives true rather than false.
        /// </summary>
        public bool getAlarm(int Id_Home,int Id_Room,int Id_User)
        {
            try
            {
                return connection.Table<HabitacionTable>().Where(h => h.Id_Home == Id_Home && h.Id_Room==Id_Room && h.Id_User==Id_User).FirstOrDefault().Alarm;
            }
            catch (Exception e)
            {
                return true;
            }
        }

        /// <summary>
        /// A room id counts as taken only within its home: room 3 in home 1 does not make Exist(3,
        /// 2) true.
        /// </summary>
        public bool Exist(int Room_Code,int Id_Home)
        {
            try
            {
                return connection.Table<HabitacionTable>().Where(h => h.Id_Room == Room_Code && h.Id_Home == Id_Home).Count()>0;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// True when the home has at least one room, belonging to any user.
        /// </summary>
        public bool ExistenHabitaciones(int Id_Home)
        {
            try
            {
                return connection.Table<HabitacionTable>().Where(h => h.Id_Home == Id_Home).Count() > 0;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// A room whose id already exists in the same home is rejected with false and nothing is
        /// inserted. Otherwise the result is true when Insert reports a row; constraint or other
        /// errors also give false.
        /// </summary>
        public bool Insertar(HabitacionTable Room)
        {
            try
            {
                if(!Exist(Room.Id_Room,Room.Id_Home))
                    return connection.Insert(Room) > 0;
                return false;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Sets Alarm for that room of that home whatever its user. Returns true unless Execute
        /// throws, even when no row matched.
        /// </summary>
        public bool activateAlarm(int Id_Home,int Id_Room)
        {
            try
            {
              connection.Execute("UPDATE HabitacionTable SET Alarm=true WHERE Id_Home=? AND Id_Room=?", Id_Home, Id_Room);
              return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes Name, Description and Alarm to the row found by the object's Id_Home and Id_Room;
        /// Id_User and SensorPush are left as stored. Returns true unless Execute throws, even when
        /// no row matched.
        /// </summary>
        public bool Actualizar(HabitacionTable Room)
        {
            try
            {
                connection.Execute("UPDATE HabitacionTable SET Name=?, Description=?, Alarm=? WHERE Id_Home=? AND Id_Room=?",Room.Name,Room.Description, Room.Alarm, Room.Id_Home, Room.Id_Room);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// The home id comes from the argument, not from Room.Id_Home. Deletear below runs the same
        /// statement with plain ids.
        /// </summary>
        public bool Eliminar(HabitacionTable Room,int Id_Home)
        {
            try
            {
                connection.Execute("DELETE FROM HabitacionTable WHERE Id_Room=? AND Id_Home=?",Room.Id_Room,Id_Home);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public bool Deletear(int Id_Room, int Id_Home)
        {
            try
            {
                connection.Execute("DELETE FROM HabitacionTable WHERE Id_Room=? AND Id_Home=?",Id_Room,Id_Home);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Removes every room of a home for all users, and returns true even when there were none.
        /// </summary>
        public bool deleteHome(int Id_Home)
        {
            try
            {
                connection.Execute("DELETE FROM HabitacionTable WHERE Id_Home=?", Id_Home);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Unlike the other methods here, errors are not caught and reach the caller.
        /// </summary>
        public int GetAutonumerico()
        {
            // Returns the highest room id plus one, leaving out 999999: ids 3 and 7 give 8. On an
            // empty table the highest id counts as 0, so the result is 1.
            return (connection.Table<HabitacionTable>().Where(h => h.Id_Room != 999999).OrderByDescending(h => h.Id_Room).FirstOrDefault()?.Id_Room ?? 0) + 1;
        }

        /// <summary>
        /// Returns false both on error and when the table was already empty, since DeleteAll then
        /// reports 0 rows.
        /// </summary>
        public bool truncate()
        {
            try
            {
                return connection.DeleteAll<HabitacionTable>() > 0;
            }
            catch (Exception e)
            {
                return false;
            }
        }
    }
}
