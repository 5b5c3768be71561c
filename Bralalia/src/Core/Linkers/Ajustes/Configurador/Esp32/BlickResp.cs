/*
 * Holds the reply parsed by Esp32.St JUnion; only Device_Data.Ack is read.
 */
namespace Core.Linkers.Ajustes.Configurador.Esp32
{
    class BlickResp
    {
        public Device_Data Device_Data = new Device_Data();
    }
}
