/*
 * Stores services per window in the ServicioTable table of the shared brirelin.db3 file, through a
 * shared instance with its own connection. A row is identified by the pair Id_Service and
 * Id_Window. Existence checks, updates, the Reverse flag and single deletes all match on both,
 * while bulk deletes and UpdateRoom act on a whole window or home. The fragment queries run raw
 * SQL that selects a few columns, groups rows and sorts by Orden, so the objects they return are
 * only partly filled. Writes run through Execute return true unless it throws, even when nothing
 * matched.
 */
namespace Modelo.Servicios
{
    using SQLite;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    public class ServicioDatabase
    {
        private static object Lock = new object();
        static ServicioDatabase instance;
        SQLiteConnection connection;

        /// <summary>
        /// Opens a separate connection to the same file the other database classes use, and creates
        /// ServicioTable or adds columns it lacks. The third argument stores DateTime values as
        /// ticks.
        /// </summary>
        public ServicioDatabase()
        {
            var fileName = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "brirelin.db3");
            connection = new SQLiteConnection(fileName, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache, true);
            connection.CreateTable<ServicioTable>();
        }

        /// <summary>
        /// The first call opens a connection to the shared file and stores the instance; later
        /// calls reuse it.
        /// </summary>
        public static ServicioDatabase GetDatabase()
        {
            try
            {
                if (instance == null)
                {
                    // Assigned only after the constructor succeeds. When the constructor throws,
                    // the catch rethrows and the next call tries again.
                    instance = new ServicioDatabase();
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
        /// Deferred query ordered by window id; it runs, and can fail, when the caller enumerates
        /// it.
        /// </summary>
        public TableQuery<ServicioTable> GetAll()
        {
            try
            {
                return connection.Table<ServicioTable>().OrderBy(s => s.Id_Window);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Unordered services of one window.
        /// </summary>
        public TableQuery<ServicioTable> GetAllByVentana(string ventana)
        {
            try
            {
                return connection.Table<ServicioTable>().Where(s => s.Id_Window == ventana);
            }
            catch (Exception e)
            {
                return null;
            }
        }
        
        
        /// <summary>
        /// Filters on the Grupo column.
        /// </summary>
        public TableQuery<ServicioTable> GetAllByGroup(int Group)
        {
            try
            {
                return connection.Table<ServicioTable>().Where(s => s.Grupo == Group);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Filters on the Element column.
        /// </summary>
        public TableQuery<ServicioTable> GetAllByType(int Type)
        {
            try
            {
                return connection.Table<ServicioTable>().Where(s => s.Element == Type);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Key lookup by code; any exception from it yields null.
        /// </summary>
        public ServicioTable Get(string codigo)
        {
            try
            {
                return connection.Get<ServicioTable>(codigo);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Raw SQL that reads only seven columns. ExecuteQuery maps them by name onto new
        /// ServicioTable objects, so properties such as Id_Window, Id_Home or Reverse stay at 0 or
        /// null. The window id is bound to the single placeholder, and rows come back unordered.
        /// </summary>
        public List<ServicioTable> getServicesWindow(string Id_Window)
        {
            try
            {
                SQLiteCommand query = new SQLiteCommand(connection);
                query.CommandText = "SELECT Title,Id_Service,Activo,Orden,GroupFragment,Img_Servicio,Img2_Servicio " +
                                    "FROM ServicioTable WHERE Id_Window = ?";
                query.Bind(Id_Window);
                return query.ExecuteQuery<ServicioTable>();
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Collapses the window's services to one row per distinct Title, Activo, Orden and
        /// GroupFragment, sorted by Orden. Id_Service and the two image columns are not grouped, so
        /// SQLite takes them from one row of each group. Two services sharing those four values
        /// therefore come back as a single object carrying one of their ids.
        /// </summary>
        public List<ServicioTable> getServiceFragment(string Id_Window)
        {
            try
            {
                SQLiteCommand query = new SQLiteCommand(connection);
                query.CommandText = "SELECT Title,Id_Service,Activo,Orden,GroupFragment,Img_Servicio,Img2_Servicio " +
                                    "FROM ServicioTable WHERE Id_Window = ? " +
                                    "GROUP BY Title,Activo,Orden,GroupFragment "+
                                    "ORDER BY Orden ASC";
                query.Bind(Id_Window);
                return query.ExecuteQuery<ServicioTable>();
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Same grouping and sort as getServiceFragment, but across a home instead of a window. The
        /// home id is written into the SQL text as digits: 12 gives WHERE Id_Home = 12.
        /// </summary>
        public List<ServicioTable> getServiceFragmentHome(int Id_Home)
        {
            try
            {
                SQLiteCommand query = new SQLiteCommand(connection);
                query.CommandText = "SELECT Title,Id_Service,Activo,Orden,GroupFragment,Img_Servicio,Img2_Servicio " +
                                    "FROM ServicioTable WHERE Id_Home = " + Id_Home +" "+
                                    "GROUP BY Title,Activo,Orden,GroupFragment " +
                                    "ORDER BY Orden ASC";
                return query.ExecuteQuery<ServicioTable>();
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Narrows getServiceFragmentHome to one room code within the home; both ints are written
        /// into the SQL text.
        /// </summary>
        public List<ServicioTable> getServiceFragmentRoom(int Id_Home,int Room_Code)
        {
            try
            {
                SQLiteCommand query = new SQLiteCommand(connection);
                query.CommandText = "SELECT Title,Id_Service,Activo,Orden,GroupFragment,Img_Servicio,Img2_Servicio " +
                                    "FROM ServicioTable WHERE Id_Home= " +Id_Home + " AND Room_Code = " +Room_Code+ " "+
                                    "GROUP BY Title,Activo,Orden,GroupFragment " +
                                    "ORDER BY Orden ASC";
                return query.ExecuteQuery<ServicioTable>();
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// True when this service is already stored for that window.
        /// </summary>
        public bool Existe(string Id_Service, string Id_Window)
        {
            try
            {
                return connection.Table<ServicioTable>().Where(s => s.Id_Service == Id_Service && s.Id_Window == Id_Window).Count() > 0;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Only a Reverse value of exactly 1 counts; 0, 2 or a missing row all give false.
        /// </summary>
        public bool isReverse(string Id_Service, string Id_Window)
        {
            try
            {
                return connection.Table<ServicioTable>().Where(s => s.Id_Service == Id_Service && s.Id_Window == Id_Window && s.Reverse==1).Count() > 0;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Unlike HabitacionDatabase.Insertar, nothing here checks for an existing service and
        /// window pair before inserting.
        /// </summary>
        public bool Insertar(ServicioTable servicio)
        {
            try
            {
                return connection.Insert(servicio) > 0;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Overwrites only the two images, Id_Home and Room_Code of the row matching the object's
        /// service and window. Title, order and flags keep their stored values.
        /// </summary>
        public bool Actualizar(ServicioTable servicio)
        {
            try
            {
                connection.Execute("UPDATE ServicioTable SET Img_Servicio=?, Img2_Servicio=?, Id_Home=?, Room_Code=? WHERE Id_Service=? AND Id_Window=?",
                    servicio.Img_Servicio, servicio.Img2_Servicio, servicio.Id_Home, servicio.Room_Code, servicio.Id_Service, servicio.Id_Window);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Moves every service of the window to the given room code.
        /// </summary>
        public bool UpdateRoom(int Room_Code,string Id_Window)
        {
            try
            {
                connection.Execute("UPDATE ServicioTable SET Room_Code=? WHERE Id_Window=?",Room_Code,Id_Window);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }
        
        /// <summary>
        /// The arguments come in the order window, service, value, while the SQL binds value,
        /// service, window to its placeholders. Any int is stored, but isReverse treats only 1 as
        /// set.
        /// </summary>
        public bool setReverse(string Id_Window,string Id_Service,int Value)
        {
            try
            {
                connection.Execute("UPDATE ServicioTable SET Reverse=? WHERE Id_Service=? AND Id_Window=?",Value, Id_Service, Id_Window);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// The window comes first in the arguments but second in the WHERE clause.
        /// </summary>
        public bool delete(string Id_Window, string Id_Service)
        {
            try
            {
                connection.Execute("DELETE FROM ServicioTable WHERE Id_Service=? AND Id_Window=?", Id_Service, Id_Window);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Removes all services of a window and returns true even when there were none.
        /// </summary>
        public bool deleteWindow(string Id_Window)
        {
            try
            {
                connection.Execute("DELETE FROM ServicioTable WHERE Id_Window=?", Id_Window);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Removes all services tied to a home, whatever their window.
        /// </summary>
        public bool deleteHome(int Id_Home)
        {
            try
            {
                connection.Execute("DELETE FROM ServicioTable WHERE Id_Home=?", Id_Home);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes by the object's primary key through the library; returns true only when a row
        /// was removed.
        /// </summary>
        public bool Eliminar(ServicioTable servicio)
        {
            try
            {
                return connection.Delete(servicio) > 0;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Also returns false when the table was already empty, because DeleteAll then reports 0.
        /// </summary>
        public bool deleteAll()
        {
            try
            {
                return connection.DeleteAll<ServicioTable>() > 0;
            }
            catch (Exception e)
            {
                return false;
            }
        }
    }
}
