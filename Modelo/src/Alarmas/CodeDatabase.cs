/*
 * Keeps alarm codes in their own table and serves them through one instance that GetDatabase
 * builds on first use. Each data method catches its own exceptions and reports them as null or
 * false, so a caller cannot tell a missing row from a failure. GetAll and Get read rows by Code,
 * and Insertar, Actualizar and Eliminar write them.
 */
using System;
using System.IO;
using System.Linq;
using SQLite;

namespace Modelo.Alarmas
{
    /// <summary>
    /// Alarm codes in the shared brirelin.db3 file, opened without explicit flags.
    /// </summary>
    public class CodeDatabase
    {
        static object Lock = new object();
        static CodeDatabase instance;

        SQLiteConnection connection;

        public CodeDatabase()
        {
            var fileName = "brirelin.db3";
            var folderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            var databasePath = Path.Combine(folderPath, fileName);

            // The two-argument constructor uses the library's default open flags, and true stores
            // DateTime values as ticks.
            connection = new SQLiteConnection(databasePath, true);
            // CreateTable adds a missing table or missing columns and keeps existing rows, so it
            // can run on every construction.
            connection.CreateTable<CodeTable>();
        }

        public static CodeDatabase GetDatabase()
        {
            try
            {
                // One shared connection, created on the first call.
                return instance != null ? instance : (instance = new CodeDatabase());
            }
            catch
            {
                // Opening failed; pass the error on to the caller.
                throw;
            }
        }

        public TableQuery<CodeTable> GetAll()
        {
            // The query runs only when enumerated, so errors raised at that point escape this
            // catch.
            try { return connection.Table<CodeTable>().OrderBy(e => e.Code); }
            catch { return null; }
        }

        public CodeTable Get(int Code)
        {
            try
            {
                // FirstOrDefault gives null when no row has this Code, so null means missing or
                // failed.
                return connection.Table<CodeTable>().Where(v => v.Code == Code).FirstOrDefault();
            }
            catch
            {
                return null;
            }
        }


        public bool Exist(int Code)
        {
            // Count is run as a database query, so rows are not loaded to answer it.
            try { return connection.Table<CodeTable>().Where(e => e.Code == Code).Count() > 0; }
            catch { return false; }
        }

        public bool Insertar(CodeTable Type_Alarm)
        {
            try
            {
                // A duplicate Code throws, giving false.
                return connection.Insert(Type_Alarm) > 0;
            }
            catch
            {
                return false;
            }
        }

        public bool Actualizar(CodeTable Type_Alarm)
        {
            try
            {
                // Matches on Code; an unknown code returns false.
                return connection.Update(Type_Alarm) > 0;
            }
            catch
            {
                return false;
            }
        }

        public bool Eliminar(CodeTable Type_Alarm)
        {
            try
            {
                // Delete matches on the object's primary key, and zero rows removed gives false.
                return connection.Delete(Type_Alarm) > 0;
            }
            catch
            {
                return false;
            }
        }

    }
}
