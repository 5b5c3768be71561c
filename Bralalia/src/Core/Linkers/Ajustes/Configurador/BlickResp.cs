/*
 * Holds the reply from the Compact JUnion exchange; only Device_Data.Ack is read.
 */
namespace Core.Linkers.Ajustes.Configurador
{
    class BlickResp
    {
        public Device_Data Device_Data = new Device_Data();
    }
}
