/*
 * Sends raise, stop and lower commands for the blinds of the current home. Each of the three
 * button methods clears Error_Message and calls runActionDo with its operation code. runActionDo
 * builds the matching service object, runs it once and, on failure, turns its error code into a
 * message. The result is a bool for the caller.
 */
using System.Text;
using Core.Errors;
using Core.Operations;
using Core.Services;
using Core.Environment;
using Modelo.Ventanas;

namespace Bralalia.Linkers.Home
{
    public static class LinkerPersianaHome
    {
        #region VARIABLESGLOBALES
        static StringBuilder Windows = new StringBuilder();
        #endregion
        #region VARIABLES GLOBALES
        public static bool Result = true;
        public static string Error_Message = null;
        #endregion
        #region PERSIANAS FUNCTIONS

        //! Método que procesa la acción de las persianas
        /*!
            * Ejecuta el proceso
            * Retorna el estado de la operación
        */
        public static bool runActionDo(int Op)
        {
            // Each command object is disposed right after its single run. Its Error_Code is read
            // before disposal.
            if (Op == clsOperations.OP_DOWN)
            {
                using (Bajar down = new Bajar(clsEnvironment.Home, 0, null, false))
                {

                    if (!down.run())
                    {
                        Error_Message = clsErrorCode.getMessage(down.Error_Code);
                        return false;
                    }
                }
            }
            else if (Op == clsOperations.OP_STOP)
            {
                using (Stop Stop = new Stop(clsEnvironment.Home, 0, null, false))
                {
                    if (!Stop.run())
                    {
                        Error_Message = clsErrorCode.getMessage(Stop.Error_Code);
                        return false;
                    }
                }
            }
            else if (Op == clsOperations.OP_UP)
            {
                using (Subir Subir = new Subir(clsEnvironment.Home, 0, null, false))
                {
                    if (!Subir.run())
                    {
                        Error_Message = clsErrorCode.getMessage(Subir.Error_Code);
                        return false;
                    }
                }
            }
            // An operation code other than OP_DOWN, OP_STOP or OP_UP sends nothing and still
            // returns true.
            return true;
        }

        #endregion
        #region BUTTONS ACTION
        public static bool ControlUp_Click()
        {
            try
            {
                // Clearing the message first means that after a failure it refers to this call
                // only. When an exception is caught, false is returned with the message still
                // null.
                Error_Message = null;

                return runActionDo(clsOperations.OP_UP);
            }
            catch
            {
                return false;
            }
        }

        public static bool ControlStop_Click()
        {
            try
            {
                Error_Message = null;

                return runActionDo(clsOperations.OP_STOP);
            }
            catch
            {
                return false;
            }
        }

        public static bool ControlDown_Click()
        {
            try
            {
                Error_Message = null;

                return runActionDo(clsOperations.OP_DOWN);
            }
            catch
            {
                return false;
            }
        }
        #endregion
    }
}
