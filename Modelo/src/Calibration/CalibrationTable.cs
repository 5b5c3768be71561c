/*
 * Row type storing whether one window is calibrated.
 */
using SQLite;

namespace Modelo.Calibration
{
    public class CalibrationTable
    {
        [PrimaryKey]
        public string Id_Window { get; set; }
        /// <summary>
        /// New rows start uncalibrated.
        /// </summary>
        public bool Calibrated { get; set; } = false;
    }
}
