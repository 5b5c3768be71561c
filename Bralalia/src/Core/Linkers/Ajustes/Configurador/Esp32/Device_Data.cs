/*
 * The acknowledgement flag that Esp32.St JUnion.unzip returns.
 */
namespace Core.Linkers.Ajustes.Configurador.Esp32
{
    public class Device_Data
    {
        public bool Ack;
    }

}
