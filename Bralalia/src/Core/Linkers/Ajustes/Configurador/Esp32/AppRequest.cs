/*
 * The request body, holding only the home token, serialized by Esp32.St JUnion.
 */
using Newtonsoft.Json;

namespace Core.Linkers.Ajustes.Configurador.Esp32
{
    class AppRequest
    {
        public string HomeToken;
    }
}
