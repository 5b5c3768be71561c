/*
 * Keeps one threshold row per alarm type, keyed by Code_Type and holding a Value and an Active
 * flag, behind one instance that GetDatabase builds on first use. Each data method turns
 * exceptions into null or false. set_Inactives clears every flag in one statement. After that,
 * GetActives yields nothing until a row is written again with Active set through Actualizar or
 * Insertar.
 */
using System;
using System.IO;
using System.Linq;
using SQLite;

namespace Modelo.Alarmas
{
    /// <summary>
    /// Thresholds in the shared brirelin.db3 file.
    /// </summary>
    public class UmbralDatabase
    {

        static object Lock = new object();
        static UmbralDatabase instance;

        SQLiteConnection connection;

        public UmbralDatabase()
        {
            var fileName = "brirelin.db3";
            var folderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            var databasePath = Path.Combine(folderPath, fileName);

            // Opens with the library's default flags, and true stores DateTime values as ticks.
            connection = new SQLiteConnection(databasePath, true);
            // CreateTable keeps existing rows and only adds what is missing.
            connection.CreateTable<UmbralTable>();
        }

        public static UmbralDatabase GetDatabase()
        {

            try
            {
                // The first call creates the shared connection; later calls reuse it.
                return instance != null ? instance : (instance = new UmbralDatabase());
            }
            catch
            {
                // A constructor failure is passed on to the caller.
                throw;
            }
        }

        public TableQuery<UmbralTable> GetAll()
        {
            // The query is lazy and sorts by Code_Type ascending. Errors raised during enumeration
            // are not caught here.
            try { return connection.Table<UmbralTable>().OrderBy(e => e.Code_Type); }
            catch { return null; }
        }

        public UmbralTable Get(int Code_Type)
        {
            try
            {
                // Code_Type is the primary key, so at most one row matches. The result is null
                // when none matches or the query fails.
                return connection.Table<UmbralTable>().Where(v => v.Code_Type == Code_Type).FirstOrDefault();
            }
            catch
            {
                return null;
            }
        }

        public TableQuery<UmbralTable> GetActives()
        {
            try
            {
                // An empty result means no threshold is active.
                return connection.Table<UmbralTable>().Where(v => v.Active == true);
            }
            catch
            {
                return null;
            }
        }

        public bool Exist(int Code_Type)
        {
            // The count is taken in the database, and only a positive count gives true.
            try { return connection.Table<UmbralTable>().Where(e => e.Code_Type == Code_Type).Count() > 0; }
            catch { return false; }
        }

        public bool Insertar(UmbralTable Umbral_Alarm)
        {
            try
            {
                // A duplicate Code_Type throws and returns false.
                return connection.Insert(Umbral_Alarm) > 0;
            }
            catch
            {
                return false;
            }
        }

        public bool Actualizar(UmbralTable Umbral_Alarm)
        {
            try
            {
                // Update matches on Code_Type and rewrites Value and Active. A type that is not
                // stored gives zero rows and false.
                return connection.Update(Umbral_Alarm) > 0;
            }
            catch
            {
                return false;
            }
        }

        public bool Eliminar(UmbralTable Umbral_Alarm)
        {
            try
            {
                // Delete goes by Code_Type alone, so the other fields of the argument do not
                // affect which row is removed.
                return connection.Delete(Umbral_Alarm) > 0;
            }
            catch
            {
                return false;
            }
        }

        public bool set_Inactives()
        {
            try
            {
                // Turns off every threshold at once; true even on an empty table.
                connection.Execute("UPDATE UmbralTable SET Active=?", false);
                return true;
            }
            catch
            {
                return false;
            }
        }

    }
}
