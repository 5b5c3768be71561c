/*
 * JSON body holding only an operation code, which defaults to zero.
 */
namespace Core.Services.JSON.Local.Esp32.Free
{
    public class LocalRequest
    {
        public int Op = 0;
    }
}
