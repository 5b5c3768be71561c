namespace Modelo.Ifjj
{
    /// <summary>
    /// One session row per window, keyed by Id_Window.
    /// </summary>
    public class IfjjTable
    {
        // Id de la ventana
        [SQLite.PrimaryKey]
        public string Id_Window { get; set; }

        //Id de la session
        public string Idl_Session { get; set; }

        //Tiempo de espera
        public string Expire_In { get; set; }
    }
}
