namespace Modelo.Control_Configuration
{
    /// <summary>
    /// Has no primary key; rows are told apart only by Id_User and Id_Home.
    /// </summary>
    public class ControlTable
    {
        //Id del Usuario
        public int Id_User { get; set; }

        // Id de la prenda
        public int Id_Home { get; set; }
    }
}
