/*
 * Holds a home token for the Esp32 setup exchange.
 */
namespace Core.Linkers.Ajustes.Configurador.Esp32
{
    public class User_Data
    {
        public string HomeToken;
    }

}
