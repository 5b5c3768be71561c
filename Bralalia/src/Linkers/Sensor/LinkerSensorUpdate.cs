/*
 * Records a sensor reading for a window. positionFilter turns a blind-position reading into a
 * level from 1 to 5, which is kept in clsEnvironment.C_Blind. Any other operation is converted to
 * an int state in C_State. The reading is then saved through setBlickState, and only the latest
 * value of each kind stays in the environment.
 */
using System; 
using Core.Environment;
using Core.Operations;
using Modelo.BlickState;
using Core.Errors;

namespace Bralalia.Linkers.Sensor
{
    static public class LinkerSensorUpdate
    {
        static public string Error_Message = null;
        #region Member Funcitons public
        static public bool update_Data(string idWindow, int operation, double value, string date) {
            try {
                if (operation == clsOperations.OP_POSITION_BLIND) {
                    // For blind positions the stored Value is the level, not the raw reading. For
                    // example 40 lies in (35, 59] and becomes 3.
                    value = positionFilter(value);
                    clsEnvironment.C_Blind = value;
                } else {
                    // Convert.ToInt32 rounds to the nearest integer with ties to even, so 2.5
                    // becomes 2. It throws for values outside the Int32 range, which is reported
                    // as 751.
                    clsEnvironment.C_State = Convert.ToInt32(value);
                }
                BlickStateTable SensorInfo = new BlickStateTable() {
                    Id_Window = idWindow,
                    Op = operation,
                    Value = value,
                    Date = date
                };
                BlickStateDatabase.GetDatabase().setBlickState(SensorInfo);
                return true;
            } catch {
                Error_Message = clsErrorCode.getErrorMessage(751);
                return false;
            }
        }
        #endregion

        #region Member Functions static protected
        /// <summary>
        /// Higher positions give lower levels: 0 to 15 gives 5, above 15 up to 35 gives 4, up to 59
        /// gives 3, up to 90 gives 2, and above 90 gives 1. Fractions fall in the next band, so
        /// 15.5 gives 4. Negative values and NaN fail every test and return 777.
        /// </summary>
        static int positionFilter(double Position) {
            try {
                if (Position >= 0 && Position <= 15) {
                    return 5;
                } else if (Position > 15 && Position <= 35) {
                    return 4;
                } else if (Position > 35 && Position <= 59) {
                    return 3;
                } else if (Position > 59 && Position <= 90) {
                    return 2;
                } else if (Position > 90) {
                    return 1;
                } else {
                    return 777;
                }
            } catch {
                return 777;
            }
        }
        #endregion
    }
}
