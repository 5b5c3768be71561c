namespace Modelo.Alarmas
{
    /// <summary>
    /// One threshold per Code_Type, with an on/off flag.
    /// </summary>
    public class UmbralTable
    {
        [SQLite.PrimaryKey]
        public int Code_Type { get; set; }

        public int Value { get; set; }

        public bool Active { get; set; }
    }
}
