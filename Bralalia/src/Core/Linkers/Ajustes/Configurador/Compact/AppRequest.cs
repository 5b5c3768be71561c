/*
 * The request body that Compact JUnion.zip fills with User_Data and serializes.
 */
using Newtonsoft.Json;

namespace Core.Linkers.Ajustes.Configurador.Compact
{
    class AppRequest
    {
        public User_Data User_Data = new User_Data();
    }
}
