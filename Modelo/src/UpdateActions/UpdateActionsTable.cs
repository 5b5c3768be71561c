using System;

namespace Modelo.UpdateActions
{
    /// <summary>
    /// One row per update record, keyed by a caller-assigned Id_Update.
    /// </summary>
    public class UpdateActionsTable
    {
        /// <summary>
        /// Id del registro
        /// </summary>
        [SQLite.PrimaryKey]
        public int Id_Update { get; set; }

        /// <summary>
        /// Version del registro
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Usuario propietario del registro
        /// </summary>
        public int Id_User { get; set; }

        /// <summary>
        /// Si el registro se ha actualizado
        /// </summary>
        public bool Update { get; set; }
    }
}
