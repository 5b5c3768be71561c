/*
 * Tracks per-window connection state (Active, Date, Local) in its own table of the shared SQLite
 * file, keyed by window id. GetMode reads the window list of a home from VentanaDatabase. It sorts
 * those window ids into the static Connecteds and DisConnecteds lists and grades the home as all,
 * partly or not connected. The other members read, insert, replace or delete single rows, and
 * failures come back as false, null or 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Modelo.Ventanas;
namespace Modelo.WindowConnection
{
    public class WindowConnectionDatabase
    {
        private static WindowConnectionDatabase instance;
        private SQLiteConnection connection;
        private static object Lock = new object();
        public WindowConnectionDatabase()
        {
            var dbPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "brirelin.db3");
            connection = new SQLiteConnection(dbPath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex);
            connection.CreateTable<WindowConnectionTable>();
        }

        /// <summary>
        /// Returns the one stored instance and builds it on the first call; an exception from the
        /// constructor is rethrown to the caller.
        /// </summary>
        public static WindowConnectionDatabase GetDatabase()
        {
            try
            {
                //create One database
                if (instance == null)
                {
                    instance = new WindowConnectionDatabase();
                }
                return instance;

            }
            catch
            {
                throw;
            }
        }
        public TableQuery<WindowConnectionTable> GetAll()
        {
            try
            {
                return connection.Table<WindowConnectionTable>().OrderBy(v => v.Id_Window);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// These lists are shared by every instance and overwritten by each GetMode call; after it
        /// returns they hold that call's window ids, split by Active.
        /// </summary>
        public static List<string> Connecteds = new List<string>();
        public static List<string> DisConnecteds = new List<string>();

        /// <summary>
        /// Result codes: 1 when at least one window is active and none is inactive, 2 when both
        /// kinds exist, 3 when none is active (including a home with no windows), and 0 when
        /// anything throws. Example: window A active and window B inactive give Connecteds [A],
        /// DisConnecteds [B] and the result 2.
        /// </summary>
        public int GetMode(int id_home)
        {
            try
            {
                if(Connecteds.Count > 0) Connecteds.Clear();
                if(DisConnecteds.Count > 0) DisConnecteds.Clear();
                TableQuery<VentanaTable> vent = VentanaDatabase.GetDatabase().GetAllByHome(id_home);
                foreach(VentanaTable Ventana in vent)
                {
                    // Get throws when a window has no connection row, which ends the loop and
                    // makes the method return 0 with the lists only partly filled.
                    if (connection.Get<WindowConnectionTable>(Ventana.Id_Window).Active)
                        Connecteds.Add(Ventana.Id_Window);
                    else
                        DisConnecteds.Add(Ventana.Id_Window);


                }
                if(Connecteds.Count > 0 &&  DisConnecteds.Count == 0) return 1;
                if (Connecteds.Count > 0 && DisConnecteds.Count > 0) return 2;
                return 3;
            }
            catch
            {
                return 0;
            }
        }

        public WindowConnectionTable Get(string Id_Window)
        {
            try
            {
                return connection.Get<WindowConnectionTable>(Id_Window);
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
                return connection.Table<WindowConnectionTable>().Where(v => v.Id_Window == Id_Window).Count() > 0;
            }
            catch
            {
                return false;
            }
        }
        public bool Insertar(WindowConnectionTable Window)
        {
            try
            {
                if (connection.Insert(Window) > 0)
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
        /// Sets Active to false on the matching row and returns true even when no row matches,
        /// since the affected count is ignored.
        /// </summary>
        public bool deactivate(string Id_Window)
        {
            try
            {
                connection.Execute("UPDATE WindowConnectionTable SET Active= ? WHERE Id_Window= ? ", false, Id_Window);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Unlike Actualizar, this writes only Active, Date and Local, matched by Id_Window, and
        /// returns true whatever number of rows changed; on failure the exception message goes to
        /// the console.
        /// </summary>
        public bool update(WindowConnectionTable Connection)
        {
            try
            {
                connection.Execute("UPDATE WindowConnectionTable SET Active= ?, Date = ?, Local = ? WHERE Id_Window= ? ", Connection.Active, Connection.Date, Connection.Local,Connection.Id_Window);
                return true;
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
        }
        public bool Actualizar(WindowConnectionTable Window)
        {
            try
            {
                if (connection.Update(Window) > 0)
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
        public bool Eliminar(WindowConnectionTable Window)
        {
            try
            {
                if (connection.Delete(Window) > 0)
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
        /// Returns false both on failure and when the table was already empty, because DeleteAll
        /// reports zero deleted rows.
        /// </summary>
        public bool truncate()
        {
            try
            {
                if (connection.DeleteAll<WindowConnectionTable>() > 0)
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
    public class WindowConnectionTable
    {
        [PrimaryKey]
        public string Id_Window { get; set; }
        public bool Active { get; set; }
        public string Date { get; set; }
        /// <summary>
        /// New rows are marked local unless the caller sets otherwise.
        /// </summary>
        public bool Local { get; set; } = true;
    }
}
