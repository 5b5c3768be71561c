/*
 * Window identifier that a remote actuator request is aimed at.
 */
namespace Core.Services.JSON.Remote.Actuator.Areas
{
    public class Remote_Data
    {
        public string Id_Window;
    }
}
