/*
 * The home id and two tokens that Compact JUnion serializes into requests.
 */
namespace Core.Linkers.Ajustes.Configurador
{
    public class User_Data
    {
        public int Id_Home;
        public string HomeToken;
        public string HexaToken;
    }

}
