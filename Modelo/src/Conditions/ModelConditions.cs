/*
 * Stores accepted-condition records, each keyed by its Date_Accept text, in a one-column table of
 * the shared SQLite file. Callers get the shared instance from GetDatabase, then list, insert or
 * delete through it. Each write reports success as a bool and turns any exception into false.
 */
using System;
using SQLite;
namespace Modelo.Conditions
{
    /// <summary>
    /// One of several classes that open the same brirelin.db3 file in the personal folder. Each
    /// class creates only its own table in that file.
    /// </summary>
    public class ConditionsDatabase
    {
        private static ConditionsDatabase instance;
        private SQLiteConnection connection;
        /// <summary>
        /// Opening with Create makes the file if it is absent, and CreateTable adds the table only
        /// when it is missing, so existing rows stay in place.
        /// </summary>
        public ConditionsDatabase()
        {
            var dbPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "brirelin.db3");
            connection = new SQLiteConnection(dbPath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex);
            connection.CreateTable<ConditionTable>();
        }
        public static ConditionsDatabase GetDatabase()
        {
            try
            {
                //create One database
                if (instance == null)
                {
                    instance = new ConditionsDatabase();
                }
                return instance;
            }
            catch
            {
                throw;
            }
        }

        public TableQuery<ConditionTable> GetAll()
        {
            try
            {
                // Rows come back in string order of Date_Accept, so for example "10" sorts before
                // "9".
                return connection.Table<ConditionTable>().OrderBy(d => d.Date_Accept);
            }
            catch
            {
                return null;
            }
        }
        public bool Insertar(ConditionTable Condition)
        {
            try
            {
                // Inserting a Date_Accept that is already present breaks the primary key, throws,
                // and yields false.
                if (connection.Insert(Condition) > 0)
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

        public bool Eliminar(ConditionTable Condition)
        {
            try
            {
                if (connection.Delete(Condition) > 0)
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
    public class ConditionTable
    {
        [PrimaryKey]
        public string Date_Accept { get; set; }


    }

}
