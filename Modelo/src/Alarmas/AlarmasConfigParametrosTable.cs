/*
 * Alarm limits for one Codigo: a temperature range, a humidity range and a vibration value.
 */
namespace Modelo.Alarmas
{
    public class AlarmasConfigParametrosTable
    {
        [SQLite.PrimaryKey]
        public int Codigo { get; set; }

        public double ValorMinTemperatura { get; set; }

        public double ValorMaxTemperatura { get; set; }

        public double ValorMinHumedad { get; set; }

        public double ValorMaxHumedad { get; set; }

        public int Vibracion { get; set; }

        /// <summary>
        /// The text leaves out Codigo and Vibracion and uses the label AlarmasConfigAlarmas.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[AlarmasConfigAlarmas: ValorMinTemperatura={0}, ValorMaxTemperatura={1}, ValorMinHumedad={2}, ValorMaxHumedad={3}]", ValorMinTemperatura, ValorMaxTemperatura, ValorMinHumedad, ValorMaxHumedad);
        }
    }
}
