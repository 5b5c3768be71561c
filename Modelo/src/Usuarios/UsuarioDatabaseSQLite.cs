/*
 * Two SQLite-backed stores share one database file in the user's personal folder: UsuarioDatabase
 * reads and writes UsuarioTable rows (lookup, edits, login, the active flag) and
 * ActiveUserDatabase does the same for ActiveUserTable rows. Each constructor opens its own
 * connection and creates its table if it is absent, and GetDatabase hands out one lazily built
 * instance per class. Most methods catch exceptions and return null, false or 0 instead. Passwords
 * go through UsuarioTable.HashPass when stored and CheckPass when Login verifies them.
 */
using SQLite;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace Modelo.Usuarios
{
    public class UsuarioDatabase
    {
        private static object Lock = new object();
        private static UsuarioDatabase instance;
        private SQLiteConnection connection;

        public UsuarioDatabase()
        {
            // ActiveUserDatabase builds the same path, so both tables live in one database file.
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "brirelin.db3");
            connection = new SQLiteConnection(path, SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache | SQLiteOpenFlags.ReadWrite, true);
            // CreateTable only creates a missing table or adds missing columns, so existing rows
            // survive every construction.
            connection.CreateTable<UsuarioTable>();
        }

        /// <summary>
        /// The first call constructs the instance and later calls reuse it; a constructor failure
        /// is rethrown rather than turned into null.
        /// </summary>
        public static UsuarioDatabase GetDatabase()
        {
            try
            {
                if (instance == null)
                    instance = new UsuarioDatabase();
                return instance;
            }
            catch { throw; }
        }

        public TableQuery<UsuarioTable> GetAll()
        {
            // The query is deferred and only runs when enumerated, so errors raised then are not
            // caught here.
            try { return connection.Table<UsuarioTable>().OrderBy(u => u.Id_User); }
            catch { return null; }
        }

        public UsuarioTable Get(int codigo)
        {
            // connection.Get throws when no row has that key, and the catch turns that into null.
            try { return connection.Get<UsuarioTable>(codigo); }
            catch { return null; }
        }

        public UsuarioTable getActive()
        {
            try
            {
                TableQuery<UsuarioTable> user = connection.Table<UsuarioTable>().Where(u => u.Active == UsuarioTable.ACTIVE);
                // Count and ElementAt each run a query; the first matching row is returned, or
                // null when none matches.
                return user.Count() > 0 ? user.ElementAt(0) : null;
            }
            catch { return null; }
        }

        public UsuarioTable Get(string usuario)
        {
            try
            {
                // Nothing here enforces unique user names, so only the first row with that name is
                // returned.
                TableQuery<UsuarioTable> user = connection.Table<UsuarioTable>().Where(u => u.User == usuario);
                return user.Count() > 0 ? user.ElementAt(0) : null;
            }
            catch { return null; }
        }

        public bool Existe(string codigo)
        {
            try
            {
                // The argument is compared against User, not Id_User.
                return connection.Table<UsuarioTable>().Where(u => u.User == codigo).Count() > 0;
            }
            catch { return false; }
        }

        public bool Insertar(UsuarioTable usuario)
        {
            // Id_User is a plain primary key, so the caller must set a unique value; a duplicate
            // key throws and yields false.
            try { return connection.Insert(usuario) > 0; }
            catch { return false; }
        }

        public bool Actualizar(UsuarioTable usuario)
        {
            // Update matches on Id_User, so a row that does not exist updates 0 rows and returns
            // false.
            try { return connection.Update(usuario) > 0; }
            catch { return false; }
        }

        public bool Eliminar(UsuarioTable usuario)
        {
            try { return connection.Delete(usuario) > 0; }
            catch { return false; }
        }

        public bool EliminarAll()
        {
            try { return connection.DeleteAll<UsuarioTable>() > 0; }
            catch { return false; }
        }

        public int Login(string usuario, string password)
        {
            // Every row with that user name is loaded and the Id_User of the first whose stored
            // hash accepts the password is returned. With no match, First throws and 0 comes back,
            // so a real Id_User of 0 cannot be told apart from a failed login.
            try { return connection.Table<UsuarioTable>().Where(u => u.User == usuario).ToList().First(u => UsuarioTable.CheckPass(u.Pass, password)).Id_User; }
            catch { return 0; }
        }

        public bool updatePass(string NewPass, int Id_User)
        {
            try
            {
                // NewPass is written unchanged, so it must already be in the "salt:hash" form from
                // HashPass for Login to keep matching.
                connection.Execute("UPDATE UsuarioTable SET Pass=? WHERE Id_User=?", NewPass, Id_User);
                return true;
            }
            catch { return false; }
        }

        public bool setActive(string User)
        {
            try
            {
                // Only matching rows are set and no others are cleared, so calling desactive first
                // keeps a single active row for getActive.
                connection.Execute("UPDATE UsuarioTable SET Active=? WHERE User=?", 1, User);
                return true;
            }
            catch { return false; }
        }

        public bool desactive()
        {
            try
            {
                // With no WHERE clause, every row loses its active flag.
                connection.Execute("UPDATE UsuarioTable SET Active=?", 0);
                return true;
            }
            catch { return false; }
        }
    }

    public class UsuarioTable
    {
        // Value of Active for the logged-in user (desactive() writes 0).
        public const int ACTIVE = 1;

        [PrimaryKey]
        public int Id_User { get; set; }
        public string Pin { get; set; }
        public string Expire_in { get; set; }
        public string Puk { get; set; }
        public string User { get; set; }
        // A salted PBKDF2 hash of the password ("salt:hash", base64), never the password itself.
        public string Pass { get; set; }
        public int Active { get; set; }

        public static string HashPass(string pass)
        {
            // A fresh 16-byte salt per call gives the same password a different stored string each
            // time.
            byte[] salt = RandomNumberGenerator.GetBytes(16);
            return Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(Derive(pass, salt));
        }

        public static bool CheckPass(string stored, string pass)
        {
            string[] parts = stored.Split(':');
            // A string without exactly one colon fails. Bad base64 throws, and inside Login that
            // becomes 0. FixedTimeEquals checks every byte instead of stopping at the first
            // mismatch.
            return parts.Length == 2 && CryptographicOperations.FixedTimeEquals(Convert.FromBase64String(parts[1]), Derive(pass, Convert.FromBase64String(parts[0])));
        }

        /// <summary>
        /// Storing and checking both go through this method, so the 100000 iterations, SHA-256 and
        /// 32-byte length stay in step.
        /// </summary>
        static byte[] Derive(string pass, byte[] salt) => Rfc2898DeriveBytes.Pbkdf2(pass, salt, 100000, HashAlgorithmName.SHA256, 32);
    }

    public class ActiveUserDatabase
    {
        private static object Lock = new object();
        private static ActiveUserDatabase instance;
        private SQLiteConnection connection;

        public ActiveUserDatabase()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "brirelin.db3");
            connection = new SQLiteConnection(path, SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache | SQLiteOpenFlags.ReadWrite, true);
            connection.CreateTable<ActiveUserTable>();
        }

        public static ActiveUserDatabase GetDatabase()
        {
            try
            {
                if (instance == null)
                    instance = new ActiveUserDatabase();
                return instance;
            }
            catch { throw; }
        }

        public TableQuery<ActiveUserTable> GetAll()
        {
            try { return connection.Table<ActiveUserTable>().OrderBy(u => u.Id_User); }
            catch { return null; }
        }

        public int Get()
        {
            // Returns the smallest Id_User, or 0 when the table is empty because ElementAt throws.
            try { return connection.Table<ActiveUserTable>().OrderBy(u => u.Id_User).ElementAt(0).Id_User; }
            catch { return 0; }
        }

        public ActiveUserTable Get(int codigo)
        {
            try { return connection.Get<ActiveUserTable>(codigo); }
            catch { return null; }
        }

        public bool Insertar(ActiveUserTable usuario)
        {
            try { return connection.Insert(usuario) > 0; }
            catch { return false; }
        }

        public bool Actualizar(ActiveUserTable usuario)
        {
            try { return connection.Update(usuario) > 0; }
            catch { return false; }
        }

        public bool Eliminar(ActiveUserTable usuario)
        {
            try { return connection.Delete(usuario) > 0; }
            catch { return false; }
        }

        public bool EliminarAll()
        {
            try { return connection.DeleteAll<ActiveUserTable>() > 0; }
            catch { return false; }
        }
    }

    public class ActiveUserTable
    {
        [PrimaryKey]
        public int Id_User { get; set; }
        public string User { get; set; }
    }
}
