/*
 * Operation code and argument string for the simpler request format.
 */
namespace Core.Services.JSON.Local.Esp32.Free
{
    public class Operation_Data
    {
        public int Op;
        public string Arguments;
    }
}
