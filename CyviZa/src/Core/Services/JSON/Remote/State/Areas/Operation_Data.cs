/*
 * Operation code sent in a state request.
 */
namespace Core.Services.JSON.Remote.State.Areas
{
    public class Operation_Data
    {
        public int Op;
    }
}
