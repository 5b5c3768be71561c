/*
 * Acknowledgement flag and untyped value, the device part of the simpler request format.
 */
namespace Core.Services.JSON.Local.Esp32.Free
{
    public class Device_Data
    {
        public bool Ack;
        public object Value;
    }
}
