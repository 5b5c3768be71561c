/*
 * Pairs a numeric code, the primary key, with a name.
 */
namespace Modelo.Alarmas
{
    public class CodeTable
    {
        [SQLite.PrimaryKey]
        public int Code { get; set; }

        public string Name { get; set; }
    }
}
