namespace Modelo.Connection
{
    /// <summary>
    /// Has no primary key, so Id_Home is not enforced as unique.
    /// </summary>
    public class ConnectionTable
    {
        /// <summary>
        /// Codigo de la prenda
        /// </summary>
        public int Id_Home { get; set; }

        /// <summary>
        /// 1 conexion segura 0 conexion insegura
        /// </summary>
        public bool Ssl { get; set; }
    }
}
