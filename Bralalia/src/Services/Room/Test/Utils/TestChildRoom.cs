/*
 * Holds one window row: its name and its integer state code.
 */
namespace Bralalia.Services.Room.Test.Utils
{
    public class TestChildRoom
    {
        public string Nombre { get; set; }
        public int Estado { get; set; }


        public TestChildRoom()
        {
        }
    }
}
