/*
 * Keeps homes, keyed by Id_Home, with owner Id_User, descriptive text, an Active flag, an image
 * and two token columns, in a table of the shared SQLite file. Lookups filter by user, active flag
 * or name; getHomeUser and getHomeUserActive return the first matching row or null. Eliminar
 * deletes a home and then walks that home's rooms through bckHabitacionDatabase, so it also
 * touches the room table. Errors are returned as null, 0 or false instead of thrown.
 */
using System;
using System.Linq;
using System.Threading;
using SQLite;
namespace Modelo.bckViviendas
{
    public class bckViviendaDatabase
    {
        private static bckViviendaDatabase instance;
        private SQLiteConnection connection;
        private static object Lock = new object();

        public bckViviendaDatabase()
        {
            var dbPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "brirelin.db3");
            connection = new SQLiteConnection(dbPath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex);
            connection.CreateTable<bckViviendaTable>();
        }

        /// <summary>
        /// Returns the stored instance, creating it with its table on the first call; constructor
        /// exceptions are rethrown.
        /// </summary>
        public static bckViviendaDatabase GetDatabase()
        {
            try
            {
                //create One database
                if (instance == null)
                {
                    instance = new bckViviendaDatabase();
                }
                return instance;

            }
            catch
            {
                throw;
            }
        }

        public TableQuery<bckViviendaTable> GetAll()
        {
            try
            {
                return connection.Table<bckViviendaTable>().OrderBy(v => v.Id_Home);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns whether the user has at least one home, not the homes themselves; GetHomesUser
        /// lists them.
        /// </summary>
        public bool GetAllUser(int Id_User)
        {
            try
            {
                return connection.Table<bckViviendaTable>().Where(v => v.Id_User == Id_User).Count() > 0;
            }
            catch
            {
                return false;
            }
        }

        public TableQuery<bckViviendaTable> GetActive()
        {
            try
            {
                return connection.Table<bckViviendaTable>().Where(v => v.Active == true).OrderBy(v => v.Id_Home);
            }
            catch
            {
                return null;
            }
        }

        public TableQuery<bckViviendaTable> GetAllSinGenerica()
        {
            try
            {
                return connection.Table<bckViviendaTable>().Where(v => v.Id_Home != 999999).OrderBy(v => v.Id_Home);
            }
            catch
            {
                return null;
            }
        }
        public TableQuery<bckViviendaTable> GetHomesUser(int Id_User)
        {
            try
            {
                return connection.Table<bckViviendaTable>().Where(v => v.Id_User == Id_User).OrderBy(v => v.Id_Home);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Get throws when no home has that id, and the catch returns null.
        /// </summary>
        public bckViviendaTable Get(int Id_Home)
        {
            try
            {
                return connection.Get<bckViviendaTable>(Id_Home);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// ElementAt(0) throws on an empty result, which the catch turns into null. With several
        /// active homes for the user, the first row the query yields is returned, since there is no
        /// ordering.
        /// </summary>
        public bckViviendaTable getHomeUserActive(int Id_User)
        {
            try
            {
                return connection.Table<bckViviendaTable>().Where(v => v.Id_User == Id_User && v.Active == true).ElementAt(0);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Works like getHomeUserActive without the Active filter.
        /// </summary>
        public bckViviendaTable getHomeUser(int Id_User)
        {
            try
            {
                return connection.Table<bckViviendaTable>().Where(v => v.Id_User == Id_User).ElementAt(0);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// A missing name makes FirstOrDefault return null, reading Id_Home throws, and the method
        /// returns 0.
        /// </summary>
        public int GetCodigoByNombre(string nombre)
        {
            try
            {
                return this.connection.Table<bckViviendaTable>().Where(v => v.Name == nombre).FirstOrDefault().Id_Home;
            }
            catch
            {
                return 0;
            }
        }

        public bool ExistUserHome(int Id_User, int Id_Home)
        {
            try
            {
                return connection.Table<bckViviendaTable>().Where(v => v.Id_Home == Id_Home && v.Id_User == Id_User).Count() > 0;
            }
            catch
            {
                return false;
            }
        }
        public bool Exist(int Id_Home)
        {
            try
            {
                return connection.Table<bckViviendaTable>().Where(v => v.Id_Home == Id_Home).Count() > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// True only when the home exists and has Active set; false also on failure.
        /// </summary>
        public bool isActive(int Id_Home)
        {
            try
            {
                return connection.Table<bckViviendaTable>().Where(v => v.Id_Home == Id_Home && v.Active == true).Count() > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// An Id_Home already in the table breaks the primary key and gives false.
        /// </summary>
        public bool Insertar(bckViviendaTable vivienda)
        {
            try
            {
                if (connection.Insert(vivienda) > 0)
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

        public bool Actualizar(bckViviendaTable vivienda)
        {
            try
            {
                if (connection.Update(vivienda) > 0)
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
        /// HomeToken is stored in the HomeKey column and MasterToken in HexaToken; true is returned
        /// even when no home matches.
        /// </summary>
        public bool updateBuildings(int Id_Home, string HomeToken, string MasterToken)
        {
            try
            {
                connection.Execute("UPDATE bckViviendaTable SET HomeKey=?, HexaToken=? WHERE Id_Home=?", HomeToken, MasterToken, Id_Home);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Only this home's flag is set and other homes keep theirs, so a user can end up with
        /// several active homes and GetActive can return more than one row.
        /// </summary>
        public bool setActive(int Id_Home)
        {
            try
            {
                connection.Execute("UPDATE bckViviendaTable SET Active=? WHERE Id_Home=?", true, Id_Home);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// The delete result decides the return value; the room handling runs only when a row was
        /// deleted, and its own results are not checked.
        /// </summary>
        public bool Eliminar(bckViviendaTable vivienda)
        {
            try
            {
                Boolean var = true;
                // The assignment stores the comparison, so var is true only when Delete removed at
                // least one row.
                if ((var = connection.Delete(vivienda) > 0))
                {
                    // Rooms are selected by the deleted home's Id_Home and Id_User. Each gets
                    // Id_Home 999999 on the object before being passed to the room store's
                    // Actualizar, which matches rows by Id_Home and Id_Room.
                    foreach (bckHabitaciones.bckHabitacionTable Habitacion in bckHabitaciones.bckHabitacionDatabase.GetDatabase().GetAllByVivienda(vivienda.Id_Home, vivienda.Id_User))
                    {
                        Habitacion.Id_Home = 999999;
                        bckHabitaciones.bckHabitacionDatabase.GetDatabase().Actualizar(Habitacion);;
                    }
                }
                return var;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Returns false on an already empty table as well as on failure.
        /// </summary>
        public bool truncate()
        {
            try
            {
                if (connection.DeleteAll<bckViviendaTable>() > 0)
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
    public class bckViviendaTable
    {
        [PrimaryKey]
        public int Id_Home { get; set; }
        public int Id_User { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        public bool Active { get; set; }
        public string ImgHome { get; set; }
        public string HomeKey { get; set; }
        public string HexaToken { get; set; }
        public bool PushSensors { get; set; } = false;

    }
}
