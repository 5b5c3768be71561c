namespace Modelo.Alarmas
{
    /// <summary>
    /// One threshold per Code_Type, with an on/off flag.
    /// </summary>
    public class UmbralTable
    {
        // Tampering alarm type and its fixed value (it has no server threshold); the seed in
        // Inicializador.initAlarms stores type 1 with value 0.
        public const int TAMPERING = 1;
        public const int TAMPERING_VALUE = 0;

        [SQLite.PrimaryKey]
        public int Code_Type { get; set; }

        public int Value { get; set; }

        public bool Active { get; set; }
    }
}
