/*
 * Records views, each tied to a service code, in ViewsTable of the shared brirelin.db3 file,
 * through one lazily created ViewsDatabase, with an Active flag marking the current view.
 * SetActive clears the flag everywhere and then sets it on one view. GetActive reads that view's
 * code back, or null when none is active. Code_View is the primary key, so Get, Update and Delete
 * find rows by it, and a duplicate Insert returns false.
 */
using SQLite;
using System;
using System.IO;
using System.Linq;

namespace Modelo.Views
{
    public class ViewsDatabase
    {
        private static object Lock = new object();
        private static ViewsDatabase instance;
        private SQLiteConnection connection;

        public ViewsDatabase()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "brirelin.db3");
            connection = new SQLiteConnection(path, SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache | SQLiteOpenFlags.ReadWrite, true);
            connection.CreateTable<ViewsTable>();
        }

        public static ViewsDatabase GetDatabase()
        {
            try
            {
                if (instance == null)
                    instance = new ViewsDatabase();
                return instance;
            }
            catch { throw; }
        }

        public TableQuery<ViewsTable> GetAll()
        {
            try { return connection.Table<ViewsTable>().OrderBy(s => s.Code_View); }
            catch { return null; }
        }

        public ViewsTable Get(string Code_View)
        {
            // connection.Get throws for an unknown key; the catch turns that into null.
            try { return connection.Get<ViewsTable>(Code_View); }
            catch { return null; }
        }

        public string GetActive()
        {
            // Takes the first active row. With none, ElementAt throws and null is returned.
            try { return connection.Table<ViewsTable>().Where(s => s.Active == true).ElementAt(0).Code_View; }
            catch { return null; }
        }

        public TableQuery<ViewsTable> GetAllByService(string Code_Service)
        {
            try { return connection.Table<ViewsTable>().Where(s => s.Code_Service == Code_Service); }
            catch { return null; }
        }

        public bool Exist(string Code_View)
        {
            try
            {
                return connection.Table<ViewsTable>().Where(s => s.Code_View == Code_View).Count() > 0;
            }
            catch { return false; }
        }

        public bool Insert(ViewsTable View)
        {
            try { return connection.Insert(View) > 0; }
            catch { return false; }
        }

        public bool Update(ViewsTable View)
        {
            try { return connection.Update(View) > 0; }
            catch { return false; }
        }

        public bool SetActive(string Code_View)
        {
            try
            {
                // Clears every view first so that only Code_View ends up active. If Code_View
                // matches no row, no view stays active.
                connection.Execute("UPDATE ViewsTable SET Active=?", false);
                connection.Execute("UPDATE ViewsTable SET Active=? WHERE Code_View=?", true, Code_View);
                return true;
            }
            catch { return false; }
        }

        public bool Delete(ViewsTable View)
        {
            try { return connection.Delete(View) > 0; }
            catch { return false; }
        }
    }

    public class ViewsTable
    {
        /// <summary>
        /// String primary key set by the caller, since nothing here generates it.
        /// </summary>
        [PrimaryKey]
        public string Code_View { get; set; }
        public string Code_Service { get; set; }        

        public bool Active { get; set; }
    }
}
