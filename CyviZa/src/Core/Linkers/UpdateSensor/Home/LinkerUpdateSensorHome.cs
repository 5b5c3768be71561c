using System.Text;
using CyviZa.Remote_Sensor_Home;
using Modelo.BlickState;
using static Core.Environment.clsEnvironment;

namespace Core.Linkers.UpdateSensor.Home
{
    /// <summary>
    /// Lee del servidor los sensores de la vivienda activa y guarda cada lectura en BlickState.
    /// </summary>
    public static class LinkerUpdateSensorHome
    {
        /// <summary>
        /// Ops es la lista de operaciones separadas por comas, p.ej. "2,4,5".
        /// </summary>
        public static bool updateDo(StringBuilder Ops)
        {
            try
            {
                using (clsRemoteSensorHome API = new clsRemoteSensorHome())
                {
                    Remote_Data reply = API.getDo(Id, Pin, Core.Environment.clsEnvironment.Home, Ops.ToString());

                    if (reply == null || !reply.Ack || reply.Sensor_Data == null) return false;

                    foreach (Sensor_Data Data in reply.Sensor_Data)
                    {
                        if (Data.Sensors == null) continue;

                        foreach (Sensors Sensor in Data.Sensors)
                        {
                            BlickStateTable State = new BlickStateTable();
                            State.Id_Window = Data.Id_Window;
                            State.Op = Sensor.Op;
                            State.Value = Sensor.Value;
                            State.Date = Sensor.Date;
                            BlickStateDatabase.GetDatabase().setBlickState(State);
                        }
                    }

                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
