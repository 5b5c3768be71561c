/*
 * Window identifier that a remote sensor request is aimed at.
 */
namespace Core.Services.JSON.Remote.Sensor.Areas
{
    public class Remote_Data
    {
        public string Id_Window;
    }
}
