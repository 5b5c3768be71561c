/*
 * Stores links between a user id and a home id in the AssociateTable table of the shared
 * brirelin.db3 file, through one lazily created AssociateDatabase instance. Callers get it from
 * GetDatabase and then query or change rows. Every method turns a database exception into null or
 * false instead of throwing. Rows are matched by the Id_User and Id_Home pair, which nothing here
 * forces to be unique, so only a prior Existe check keeps a pair from being inserted twice.
 */
using SQLite;
using System;
using System.IO;
using System.Linq;

namespace Modelo.Associates
{
    public class AssociateDatabase
    {
        private static object Lock = new object();
        private static AssociateDatabase instance;
        private SQLiteConnection connection;

        public AssociateDatabase()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "brirelin.db3");
            // Opens its own connection. The other database classes open the same file separately,
            // and each creates only its own table there.
            connection = new SQLiteConnection(path, SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache | SQLiteOpenFlags.ReadWrite, true);
            connection.CreateTable<AssociateTable>();
        }

        public static AssociateDatabase GetDatabase()
        {
            try
            {
                // If the constructor throws, instance stays null and the exception is rethrown, so
                // the next call tries to build the instance again.
                if (instance == null)
                    instance = new AssociateDatabase();
                return instance;
            }
            catch { throw; }
        }

        public TableQuery<AssociateTable> GetAll()
        {
            // Returns the query without running it. Rows are read only when the caller enumerates
            // it, outside this try.
            try { return connection.Table<AssociateTable>().OrderBy(v => v.Id_Home); }
            catch { return null; }
        }

        public TableQuery<AssociateTable> Get(int Id_User)
        {
            try { return connection.Table<AssociateTable>().Where(v => v.Id_User == Id_User); }
            catch { return null; }
        }

        public bool Existe(int Id_User, int Id_Home)
        {
            try
            {
                return connection.Table<AssociateTable>().Where(v => v.Id_User == Id_User && v.Id_Home == Id_Home).Count() > 0;
            }
            catch { return false; }
        }

        public bool Insertar(AssociateTable Associate)
        {
            try { return connection.Insert(Associate) > 0; }
            catch { return false; }
        }

        public bool Actualizar(AssociateTable Associate)
        {
            // Returns false when no row has this Id_User and Id_Home pair.
            try { return connection.Execute("UPDATE \"AssociateTable\" SET \"User\" = ? WHERE \"Id_User\" = ? AND \"Id_Home\" = ?", Associate.User, Associate.Id_User, Associate.Id_Home) > 0; }
            catch { return false; }
        }

        public bool Eliminar(AssociateTable Associate)
        {
            try { return connection.Execute("DELETE FROM \"AssociateTable\" WHERE \"Id_User\" = ? AND \"Id_Home\" = ?", Associate.Id_User, Associate.Id_Home) > 0; }
            catch { return false; }
        }

        public bool truncate()
        {
            try { return connection.DeleteAll<AssociateTable>() > 0; }
            catch { return false; }
        }
    }

    public class AssociateTable
    {
        public int Id_Home { get; set; }
        public int Id_User { get; set; }
        public string User { get; set; }
    }
}
