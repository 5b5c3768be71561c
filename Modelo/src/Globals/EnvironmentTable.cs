/*
 * Service run and stop flags, stored as a table row.
 */
namespace Modelo.Globals
{
    /// <summary>
    /// No property is marked as a primary key.
    /// </summary>
    public class EnvironmentTable
    {
        public bool Connection_Service { get; set; }
        public bool Alarm_Service { get; set; }
        public bool Alarm_Service_Continue { get; set; }
        public bool Connection_Service_Continue { get; set; }
        public bool END_Alarm_Service { get; set; }
        public bool END_Connection_Service { get; set; }
    }
}
