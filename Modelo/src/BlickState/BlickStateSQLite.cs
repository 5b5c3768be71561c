/*
 * Keeps one numeric value and a date string for each window id and Op pair in BlickStateTable,
 * inside the shared brirelin.db3 file. Callers get the single instance from GetDatabase and write
 * through setBlickState, which checks Existe and then either updates or inserts. As long as writes
 * go through it, each pair holds one row. GetValue reads the value back and returns 0 when the
 * pair is missing or any error occurs.
 */
using SQLite;
using System;
using System.IO;
using System.Linq;

namespace Modelo.BlickState
{
    public class BlickStateDatabase
    {
        private static object Lock = new object();
        private static BlickStateDatabase instance;
        private SQLiteConnection connection;

        public BlickStateDatabase()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "brirelin.db3");
            connection = new SQLiteConnection(path, SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache | SQLiteOpenFlags.ReadWrite, true);
            connection.CreateTable<BlickStateTable>();
        }

        public static BlickStateDatabase GetDatabase()
        {
            try
            {
                if (instance == null)
                    instance = new BlickStateDatabase();
                return instance;
            }
            catch { throw; }
        }

        public TableQuery<BlickStateTable> GetAll()
        {
            try { return connection.Table<BlickStateTable>().OrderBy(v => v.Id_Window); }
            catch { return null; }
        }

        public double GetValue(string Id_Window, int Op)
        {
            // With no matching row, FirstOrDefault yields null and reading Value then throws. The
            // catch returns 0, so a stored 0 and a missing row look the same.
            try { return connection.Table<BlickStateTable>().Where(v => v.Id_Window == Id_Window && v.Op == Op).FirstOrDefault().Value; }
            catch { return 0; }
        }

        public bool setBlickState(BlickStateTable BlickState)
        {
            try
            {
                // If Existe fails it reports false, so the pair is inserted instead.
                if (Existe(BlickState.Id_Window, BlickState.Op))
                    return Actualizar(BlickState);
                else
                    return Insertar(BlickState);
            }
            catch { return false; }
        }

        public bool Existe(string Id_Window, int Op)
        {
            try
            {
                return connection.Table<BlickStateTable>().Where(v => v.Id_Window == Id_Window && v.Op == Op).Count() > 0;
            }
            catch { return false; }
        }

        public bool Insertar(BlickStateTable BlickState)
        {
            try { return connection.Insert(BlickState) > 0; }
            catch { return false; }
        }

        public bool Actualizar(BlickStateTable BlickState)
        {
            try {
                // Reports true even when no row matched; only an exception gives false.
                connection.Execute("UPDATE BlickStateTable SET Value=?, Date=? WHERE Id_Window=? AND Op=?", BlickState.Value, BlickState.Date, BlickState.Id_Window, BlickState.Op);
                return true;
            }
            catch { return false; }
        }
    }

    public class BlickStateTable
    {
        public string Id_Window { get; set; }
        public int Op { get; set; }
        public double Value { get; set; }
        public string Date { get; set; }
    }
}
