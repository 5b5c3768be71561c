/*
 * Acknowledgement flag and untyped value, the device part of a local request.
 */
namespace Core.Services.JSON.Local
{
    public class Device_Data
    {
        public bool Ack;
        public object Value;
    }
}
