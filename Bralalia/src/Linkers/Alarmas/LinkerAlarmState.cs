/*
 * Pulls the home's alarm state from the server and mirrors it into static fields and the local
 * alarm and threshold tables. A null reply or a refused Ack returns false and changes nothing. An
 * acknowledged reply with alarm data marks the alarm active, stores a local alarm row and
 * refreshes one threshold per alarm. An acknowledged reply without alarm data marks it inactive
 * and deletes the home's local alarm rows, which is what ends the notification loop in
 * LinkerAlarmsService.
 */
using System;
using CyviZa.Alarm_State;
using Core.Environment;
using Modelo.Alarmas;

namespace Bralalia.Linkers.Alarmas
{
    public static class LinkerAlarmState
    {

        public static Boolean Active = false;           //Estado de activación de una alarma en el servidor
        public static Int32 Id_Alarm;                   //Id de la alarma activa
        public static Alarms[] Alarms;                  //Datos de las alarmas a chequear

        public static Boolean alarmStateDo()
        {
            AlarmState Conn = new AlarmState();

            try
            {
                Remote_Data Scan = Conn.stateDo(clsEnvironment.Id, clsEnvironment.Pin, clsEnvironment.Home);

                if (Scan != null)
                {
                    if (Scan.Ack)
                    {
                        if(Scan.Alarm_Data != null)
                        {
                            Active = true;
                            Id_Alarm = Scan.Alarm_Data.Id_Alarm;
                            Alarms = Scan.Alarm_Data.Alarms;

                            AlarmaTable Alarm_Table = new AlarmaTable();
                            Alarm_Table.Id_User = clsEnvironment.Id;
                            Alarm_Table.Pin = clsEnvironment.Pin;
                            Alarm_Table.Id_Home = clsEnvironment.Home;
                            Alarm_Table.Id_Alarm = Scan.Alarm_Data.Id_Alarm;
                            Alarm_Table.Active = true;

                            // Thresholds are refreshed only if the alarm row was inserted; a
                            // failed insert still ends in true.
                            if (AlarmaDatabase.GetDatabase().Insertar(Alarm_Table))
                            {
                                foreach (var Alarm in Scan.Alarm_Data.Alarms)
                                {
                                    var Umbral_Table = new UmbralTable();
                                    Umbral_Table.Active = true;
                                    Umbral_Table.Code_Type = Alarm.Alarm.Type_Alarm;

                                    // Tampering alarms always store the fixed TAMPERING_VALUE;
                                    // every other type stores the server's Umbral.
                                    if (Umbral_Table.Code_Type == UmbralTable.TAMPERING)
                                    {
                                        Umbral_Table.Value = UmbralTable.TAMPERING_VALUE;
                                    }
                                    else
                                    {
                                        Umbral_Table.Value = Alarm.Alarm.Umbral;
                                    }
                                    
                                    UmbralDatabase.GetDatabase().Actualizar(Umbral_Table);
                                }
                            }
                        }
                        else
                        {
                            // Id_Alarm and Alarms keep their previous values; only Active says
                            // whether they are current.
                            Active = false;
                            AlarmaDatabase.GetDatabase().Delete(clsEnvironment.Home);
                        }
                        
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                // An exception part-way through can leave the static fields updated while the
                // tables are not.
                return false;
            }
        }
    }
}
