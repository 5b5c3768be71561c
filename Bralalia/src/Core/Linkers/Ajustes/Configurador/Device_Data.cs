/*
 * The acknowledgement flag that Compact JUnion.unzip returns.
 */
namespace Core.Linkers.Ajustes.Configurador
{
    public class Device_Data
    {
        public bool Ack;
    }

}
