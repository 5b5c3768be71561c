using System;
using System.IO;
using System.Linq;
using SQLite;

namespace Modelo.Calibration
{
    /// <summary>
    /// Keeps the windows that have a calibration row, keyed by Id_Window, in the shared
    /// brirelin.db3 file.
    /// </summary>
    public class CalibrationDatabase
    {
        static CalibrationDatabase instance = null;
        SQLiteConnection connection;
        public CalibrationDatabase()
        {
            string dbName = "brirelin.db3";
            string dbPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), dbName);
            connection = new SQLiteConnection(dbPath, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.SharedCache, true);
            connection.CreateTable<CalibrationTable>();
        }

        public static CalibrationDatabase GetDatabase()
        {
            // Failed construction is passed on to the caller, and the singleton check
            // is not thread-safe.
            try { if (instance == null) return instance = new CalibrationDatabase(); else return instance; }
            catch { throw; }
        }
        private static object Lock = new object();

        /// <summary>
        /// Se usa para obtener todas las tablas de Calibration
        /// </summary>
        /// <returns></returns>
        public TableQuery<CalibrationTable> GetAll()
        {
            try { return connection.Table<CalibrationTable>().OrderBy(v => v.Id_Window); }
            catch { return null; }
        }

        /// <summary>
        /// Se usa para obtener una fila de datos de la tabla Calibration
        /// </summary>
        /// <param name="Id_Window"></param>
        /// <returns></returns>
        public CalibrationTable Get(string Id_Window)
        {
            // Get throws when no row has this key, so a missing window returns null, just as an
            // error does.
            try { return connection.Get<CalibrationTable>(Id_Window); }
            catch { return null; }
        }

        /// <summary>
        /// Se usa para verificar si la ventana existe en la tabla Calibration
        /// </summary>
        /// <param name="Id_Window"></param>
        /// <returns></returns>
        public bool isCalibrated(string Id_Window)
        {
            // Only checks that a row exists and ignores the Calibrated value, so a row stored with
            // Calibrated false still gives true.
            try { if (connection.Table<CalibrationTable>().Where(v => v.Id_Window == Id_Window).Count() > 0) return true; return false; }
            catch { return false; }
        }

        /// <summary>
        /// Se usa para Insertar una fila de datos en la tabla Calibration
        /// </summary>
        /// <param name="Calibration"></param>
        /// <returns></returns>
        public bool Insertar(CalibrationTable Calibration)
        {
            // Inserting a window that is already stored breaks the primary key, so this returns
            // false.
            try { if (connection.Insert(Calibration) > 0) return true; return false; }
            catch { return false; }
        }

        /// <summary>
        /// Se usa para actualizar una fila de datos Calibration
        /// </summary>
        /// <param name="Connection"></param>
        /// <returns></returns>
        public bool update(CalibrationTable Connection)
        {
            // Returns true even when no row matches Id_Window; only this method writes the
            // exception message to the console.
            try { connection.Execute("UPDATE CalibrationTable SET Calibrated= ? WHERE Id_Window= ? ", Connection.Calibrated, Connection.Id_Window); return true; }
            catch (Exception Ex) { Console.WriteLine(Ex.Message); return false; }
        }

        /// <summary>
        /// Se usa para eliminar una fila de datos de la tabla Calibration
        /// </summary>
        /// <param name="Calibration"></param>
        /// <returns></returns>
        public bool delete(CalibrationTable Calibration)
        {
            // Matches the row by Id_Window; no match gives false.
            try { if (connection.Delete(Calibration) > 0) return true; else return false; } catch { return false; }
        }


        /// <summary>
        /// Se usa para eliminar todas las filas de datos de la tabla Calibration
        /// </summary>
        /// <returns></returns>
        public bool truncate()
        {
            // Returns false when the table was already empty, even though nothing went wrong.
            try { if (connection.DeleteAll<CalibrationTable>() > 0) return true; else return false; }
            catch { return false; }
        }
    }
}
