/*
 * Holds invitation strings keyed by home id in InvitationTable, part of the shared brirelin.db3
 * file, reached through one lazily created InvitationDatabase. Id_Home is the primary key, so each
 * home has at most one invitation and Insertar returns false for a home that already has one.
 * Actualizar and Eliminar find the row by Id_Home. Lookups return null or false rather than
 * throwing.
 */
using System;
using SQLite;
using System.IO;
using System.Linq;

namespace Modelo.Invitation
{
    public class InvitationTable
    {
        /// <summary>
        /// Primary key used by connection.Update and connection.Delete to find the row to change.
        /// </summary>
        [PrimaryKey]
        public int Id_Home { get; set; }
        public string Invitation { get; set; }
        public string Date { get; set; }
    }


    public class InvitationDatabase
    {
        private static object Lock = new object();
        private static InvitationDatabase instance;
        private SQLiteConnection connection;

        public InvitationDatabase()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "brirelin.db3");
            connection = new SQLiteConnection(path, SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache | SQLiteOpenFlags.ReadWrite, true);
            connection.CreateTable<InvitationTable>();
        }

        public static InvitationDatabase GetDatabase()
        {
            try
            {
                if (instance == null)
                    instance = new InvitationDatabase();
                return instance;
            }
            catch { throw; }
        }

        public InvitationTable GetAll()
        {
            // Loads all rows and returns only the first. An empty table makes ElementAt throw,
            // which comes back as null.
            try { return connection.Table<InvitationTable>().ToList().ElementAt(0); }
            catch { return null; }
        }

        public InvitationTable Get(string Invitation)
        {
            // Returns the first row whose invitation string matches, or null when none does.
            try { return connection.Table<InvitationTable>().Where(ace => ace.Invitation == Invitation).FirstOrDefault(); }
            catch { return null; }
        }

        public InvitationTable getHome(int Id_Home)
        {
            try { return connection.Table<InvitationTable>().Where(ace => ace.Id_Home == Id_Home).FirstOrDefault(); }
            catch { return null; }
        }

        public bool Exist()
        {
            try
            {
                return connection.Table<InvitationTable>().Count() > 0;
            }
            catch { return false; }
        }

        public bool Exist(int Id_Home)
        {
            try
            {
                return connection.Table<InvitationTable>().Where(ace => ace.Id_Home == Id_Home).Count() > 0;
            }
            catch { return false; }
        }

        public bool Insertar(InvitationTable Invitation)
        {
            try { return connection.Insert(Invitation) > 0; }
            catch { return false; }
        }

        public bool Actualizar(InvitationTable Invitation)
        {
            // Returns false when no row has this Id_Home, since no row is changed.
            try { return connection.Update(Invitation) > 0; }
            catch { return false; }
        }

        public bool Eliminar(InvitationTable Invitation)
        {
            try { return connection.Delete(Invitation) > 0; }
            catch { return false; }
        }
    }
}
