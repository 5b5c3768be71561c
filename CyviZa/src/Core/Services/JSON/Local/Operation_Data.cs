/*
 * Integer operation code together with its argument string.
 */
namespace Core.Services.JSON.Local
{
    public class Operation_Data
    {
        public int Op;
        public string Arguments;
    }
}
