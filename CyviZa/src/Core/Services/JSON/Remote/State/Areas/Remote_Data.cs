/*
 * Request id whose state is being asked for.
 */
namespace Core.Services.JSON.Remote.State.Areas
{
    public class Remote_Data
    {
        public string Id_Request;
    }
}
