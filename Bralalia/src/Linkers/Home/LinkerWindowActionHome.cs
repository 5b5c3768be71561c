/*
 * Opens or closes all windows of the current home through the Open and Close services. After a
 * successful command, updateState writes the new state to the BlickState table for every window of
 * the home. The button methods clear Error_Message, run the command and then record the state: 1
 * after opening, 0 after closing.
 */
using System;
using Core.Errors;
using Core.Operations;
using Core.Services;
using Core.Environment;
using Modelo.BlickState;
using Modelo.Schema;
using Modelo.WindowConnection;

namespace Bralalia.Linkers.Home
{
    public static class LinkerWindowActionHome
    {
        #region VARIABLES GLOBALES
        public static bool Result = true;
        public static string Error_Message = null;
        public static int Static_State;
        #endregion


        #region OPEN & CLOSE FUNCTIONS

        //! Método que procesa la apertura y el cierre de las ventanas
        /*!
            * Ejecuta el proceso
            * Retorna el estado de la operación
        */
        public static bool runActionDo(int Op)
        {

            // The service object is disposed after a single run. On failure, its Error_Code is
            // turned into Error_Message before disposal.
            if (Op == clsOperations.OP_WINDOW_OPEN)
            {
                using (Open Open = new Open(clsEnvironment.Home, 0, null))
                {
                    if (!Open.run())
                    {
                        Error_Message = clsErrorCode.getMessage(Open.Error_Code);
                        return false;
                    }
                }
            }
            else if (Op == clsOperations.OP_WINDOW_CLOSE)
            {
                using (Close Close = new Close(clsEnvironment.Home, 0, null))
                {
                    if (!Close.run())
                    {
                        Error_Message = clsErrorCode.getMessage(Close.Error_Code);
                        return false;
                    }
                }
            }

            // An operation other than open or close does nothing and returns true.
            return true;
        }

        #endregion
        #region BUTTONS ACTION
        public static bool ControlOpen_Click()
        {
            try
            {
                // Reset so that a message seen after a false return comes from this call. An
                // exception caught here returns false and leaves it null.
                Error_Message = null;

                // The local state is written only when the remote command succeeded, so a failed
                // open never marks the windows as open.
                if (runActionDo(clsOperations.OP_WINDOW_OPEN)) return updateState(1);
                else return false;
            }
            catch
            {
                return false;
            }
        }

        public static bool ControlClose_Click()
        {
            try
            {
                Error_Message = null;

                if (runActionDo(clsOperations.OP_WINDOW_CLOSE)) return updateState(0);
                else return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Stores the same state value under OP_OSCILO_STATE, with the current time, for every
        /// window in the home's schema.
        /// </summary>
        static bool updateState(int value)
        {
            try
            {
                bool result = true;
                foreach (SchemaTable item in SchemaDatabase.GetDatabase().GetAllByHome(clsEnvironment.Home))
                {
                    BlickStateTable blickTable = new BlickStateTable();
                    blickTable.Id_Window = item.Id_Window;
                    blickTable.Op = clsOperations.OP_OSCILO_STATE;
                    blickTable.Value = value;
                    blickTable.Date = DateTime.Now.ToString();
                    // Static_State is set only inside the loop, so a home with no schema entries
                    // leaves it unchanged.
                    Static_State = value;

                    // One failed write makes the result false, but the loop continues, so the
                    // other windows are still updated.
                    if (!BlickStateDatabase.GetDatabase().setBlickState(blickTable)) result = false;
                }

                return result;
            }
            catch
            {
                return false;
            }
        }

        #endregion
    }
}
