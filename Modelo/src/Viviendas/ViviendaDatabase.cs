/*
 * Keeps a SQLite store of ViviendaTable rows in a file under the user's personal folder, with
 * queries, existence checks, inserts, updates and deletes. Callers get one shared instance through
 * GetDatabase, which builds it on first use; the constructor opens or creates the file and makes
 * sure the table exists. Nearly every method catches any exception and returns a neutral value
 * instead: null for queries and single-row lookups, false for checks and writes, 0 for the code
 * lookup. Eliminar also calls HabitacionDatabase to move the deleted home's rooms to Id_Home
 * 999999, the value GetAllSinGenerica leaves out.
 */
namespace Modelo.Viviendas
{
    using SQLite;
    using System;
    using System.IO;
    using System.Linq;

    public class ViviendaDatabase
    {
        private static object Lock = new object();
        static ViviendaDatabase instance;
        SQLiteConnection connection;

        public ViviendaDatabase()
        {
            var fileName = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "brirelin.db3");
            // ReadWrite with Create makes the file if it is missing; the final true is
            // sqlite-net's storeDateTimeAsTicks setting.
            connection = new SQLiteConnection(fileName, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache, true);
            // CreateTable does nothing to an existing table except add any columns the
            // ViviendaTable mapping has that the table lacks.
            connection.CreateTable<ViviendaTable>();
        }

        /// <summary>
        /// The first call builds and stores the instance and later calls return that same object;
        /// an exception from the constructor reaches the caller.
        /// </summary>
        public static ViviendaDatabase GetDatabase()
        {
            try
            {
                if (instance == null)
                {
                    return instance = new ViviendaDatabase();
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
        /// TableQuery is deferred, so the SQL runs only when the caller enumerates it, and errors
        /// at that point happen outside this catch.
        /// </summary>
        public TableQuery<ViviendaTable> GetAll()
        {
            try
            {
                return connection.Table<ViviendaTable>().OrderBy(v=> v.Id_Home);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        public bool GetAllUser(int Id_User)
        {
            try
            {
                // Count runs the query at once and the method returns true if at least one row has
                // this user.
                return connection.Table<ViviendaTable>().Where(v => v.Id_User == Id_User).Count()>0;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public TableQuery<ViviendaTable> GetActive()
        {
            try
            {
                return connection.Table<ViviendaTable>().Where(v=>v.Active == true).OrderBy(v => v.Id_Home);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        public TableQuery<ViviendaTable> GetAllSinGenerica()
        {
            try
            {
                return connection.Table<ViviendaTable>().Where(v => v.Id_Home != 999999).OrderBy(v => v.Id_Home);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        public TableQuery<ViviendaTable> GetHomesUser(int Id_User)
        {
            try
            {
                return connection.Table<ViviendaTable>().Where(v => v.Id_User == Id_User).OrderBy(v => v.Id_Home);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        public ViviendaTable Get(int Id_Home)
        {
            try
            {
                // Get looks the row up by primary key and throws when none matches, which becomes
                // null here.
                return connection.Get<ViviendaTable>(Id_Home);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        public ViviendaTable getHomeUserActive(int Id_User)
        {
            try
            {
                // ElementAt(0) throws when nothing matches, giving null. No order is set, so with
                // several active homes for the user the row is whichever SQLite returns first.
                return connection.Table<ViviendaTable>().Where(v => v.Id_User == Id_User && v.Active==true).ElementAt(0);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        public ViviendaTable getHomeUser(int Id_User)
        {
            try
            {
                return connection.Table<ViviendaTable>().Where(v => v.Id_User == Id_User).ElementAt(0);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        public int GetCodigoByNombre(string nombre)
        {
            try
            {
                // With no matching name FirstOrDefault gives null, reading Id_Home then throws,
                // and the catch returns 0.
                return connection.Table<ViviendaTable>().Where(v => v.Name == nombre).FirstOrDefault().Id_Home;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        public bool ExistUserHome(int Id_User, int Id_Home)
        {
            try
            {
                return connection.Table<ViviendaTable>().Where(v => v.Id_Home == Id_Home && v.Id_User==Id_User).Count() > 0;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public bool Exist(int Id_Home)
        {
            try
            {
                return connection.Table<ViviendaTable>().Where(v => v.Id_Home == Id_Home).Count() > 0;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public bool isActive(int Id_Home)
        {
            try
            {
                return connection.Table<ViviendaTable>().Where(v => v.Id_Home == Id_Home && v.Active==true).Count() > 0;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public bool Insertar(ViviendaTable vivienda)
        {
            try
            {
                // Insert returns the number of rows added, so a successful insert gives true and a
                // constraint error is caught as false.
                return connection.Insert(vivienda) > 0;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public bool Actualizar(ViviendaTable vivienda)
        {
            try
            {
                return connection.Update(vivienda) > 0;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public bool updateBuildings(int Id_Home,string HomeToken,string MasterToken)
        {
            try
            {
                // The HomeToken argument goes into HomeKey and the MasterToken into HexaToken.
                connection.Execute("UPDATE ViviendaTable SET HomeKey=?, HexaToken=? WHERE Id_Home=?", HomeToken,MasterToken,Id_Home);
                // Execute's row count is ignored, so this returns true even when no row has that
                // Id_Home.
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public bool setActive(int Id_Home)
        {
            try
            {
                // Only this home's Active flag is set, and other homes keep their current value.
                // As above, true does not mean a row matched.
                connection.Execute("UPDATE ViviendaTable SET Active=? WHERE Id_Home=?", true, Id_Home);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public bool Eliminar(ViviendaTable vivienda)
        {
            try
            {
                bool flag = true;
                // flag takes the result of Delete, which matches the row by primary key, and rooms
                // are moved only when a row was actually removed.
                if ((flag = (connection.Delete(vivienda) > 0)) == true)
                {
                    // Each room of this home and user is saved one at a time. An error part-way is
                    // caught and returns false, even though the home row is already deleted.
                    foreach (Modelo.Habitaciones.HabitacionTable habitacion in Modelo.Habitaciones.HabitacionDatabase.GetDatabase().GetAllByVivienda(vivienda.Id_Home,vivienda.Id_User))
                    {
                        habitacion.Id_Home = 999999;
                        Modelo.Habitaciones.HabitacionDatabase.GetDatabase().Actualizar(habitacion);
                    }
                }
                return flag;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public bool deleteHome(int Id_Home)
        {
            try
            {
                // Unlike Eliminar, this removes only the home row and leaves its rooms pointing at
                // the old Id_Home.
                return connection.Execute("DELETE FROM ViviendaTable WHERE Id_Home=?", Id_Home) > 0;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public bool truncate()
        {
            try
            {
                // DeleteAll returns how many rows were removed, so an already empty table gives
                // false.
                return connection.DeleteAll<ViviendaTable>() > 0;
            }
            catch (Exception e)
            {
                return false;
            }
        }
    }
}
