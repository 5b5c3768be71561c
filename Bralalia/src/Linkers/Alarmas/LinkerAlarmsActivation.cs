/*
 * Toggles the home alarm based on its current state. A true Activated argument means the alarm is
 * on and gets switched off; false means it gets switched on. The outcome is a boolean, with the
 * reason left in the static Error_Message.
 */
using System;
using Core.Alarms;
using Core.Errors;

namespace Bralalia.Linkers.Alarmas
{
    public static class LinkerAlarmsActivation
    {
        public static String Error_Message;

        public static Boolean imgActivated_Click(Boolean Activated)
        {
            // Created outside the try, so an exception from its constructor reaches the caller
            // instead of becoming ANDROID_ERROR.
            clsAlarm Conection = new clsAlarm();

            try
            {
                if (Activated)
                {
                    //Desactivar Alarma
                    if (Conection.DeActivation())
                    {
                        return true;
                    }
                    else
                    {
                        Error_Message = clsErrorCode.getErrorMessage(clsErrorCode.ALARM_DEACTIVE_ERROR);
                        return false;
                    }
                }
                else
                {
                    //Activar Alarma
                    if (Conection.Activation())
                    {
                        return true;
                    }
                    else
                    {
                        // Activation failures prefer the specific text clsAlarm set, and fall back
                        // to the generic message only when that text is null.
                        if(Conection.Error_Message == null)
                        {
                            Error_Message = clsErrorCode.getErrorMessage(clsErrorCode.ALARM_ACTIVATE_ERROR);
                        }
                        else
                        {
                            Error_Message = Conection.Error_Message;
                        }
                        
                        return false;
                    }
                }
            }
            catch
            {
                Error_Message = clsErrorCode.getErrorMessage(clsErrorCode.ANDROID_ERROR);
                return false;
            }
        }
    }
}
