/*
 * Sensor reply for a window: operation, integer value, separate date and time strings, and an
 * acknowledgement.
 */
namespace Core.Services.JSON.Remote.Sensor.Areas
{
    public class Remote_Data_Resp
    {
        public string Id_Window;
        public int Op;
        public int Value;
        public string Date;
        public string Time;
        public bool Ack;
    }
}
