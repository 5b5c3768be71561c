/*
 * Opens or closes every window of a room through a remote service and then records the result in
 * the local database. A click handler clears Error_Message, asks runActionRemoteDo for the remote
 * open or close, and only on success calls updateState with 1 for open or 0 for close. updateState
 * writes one state row per window found in the room's schema. Every failure, including any
 * exception, comes back to the caller as false.
 */
using Bralalia.Services;
using Core.Errors;
using Core.Operations;
using Modelo.BlickState;
using Modelo.Habitaciones;
using Modelo.Schema;
using Modelo.Ventanas;
using Modelo.WindowConnection;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Bralalia.Linkers.Room
{
    /// <summary>
    /// Opens or closes a room's windows through the remote service, then records the new state
    /// locally.
    /// </summary>
    public static class LinkerWindowActionRoom
    {
        public static int Static_State;
        public static bool Result = true;
        /// <summary>
        /// Reset to null at the start of each click and set only when a remote run reports failure,
        /// so a false caused by an exception or by a failed local write leaves it null.
        /// </summary>
        public static string Error_Message = null;
        public static int Exito = 0;
        public static int WindowsDo = 0;

        private static IDictionary<string, bool> Connections = new Dictionary<string, bool>();


        #region MetodosLocales
        /// <summary>
        /// An Op that is neither open nor close makes no remote call and returns true.
        /// </summary>
        public static bool runActionRemoteDo(int Id_Room, int Op)
        {
            if (Op == clsOperations.OP_WINDOW_OPEN)
            {

                // The using block disposes the service object before the method returns, on both
                // success and failure.
                using (Core.Services.Open _Open = new Core.Services.Open(Core.Environment.clsEnvironment.Home, Id_Room, null, false))
                {

                    if (!_Open.run())
                    {
                        Error_Message = Core.Errors.clsErrorCode.getMessage(_Open.Error_Code);
                        return false;
                    }
                }
            }
            else if (Op == clsOperations.OP_WINDOW_CLOSE)
            {

                using (Core.Services.Close _Close = new Core.Services.Close(Core.Environment.clsEnvironment.Home, Id_Room, null, false))
                {

                    if (!_Close.run())
                    {
                        Error_Message = Core.Errors.clsErrorCode.getMessage(_Close.Error_Code);
                        return false;
                    }
                }
            }


            return true;
        }
        #endregion

        /// <summary>
        /// The local state is written only after the remote open succeeds.
        /// </summary>
        public static bool ControlOpen_Click(HabitacionTable Room)
        {
            try
            {
                Error_Message = null;
                if (runActionRemoteDo(Room.Id_Room, clsOperations.OP_WINDOW_OPEN))
                {
                    return updateState(Room.Id_Room, 1);
                }
                else
                {
                    return false;
                }
 
            }
            catch
            {

                // Any exception, from the remote call or from updateState, becomes false here with
                // no message.
                return false;
            }
        }

        public static bool ControlClose_Click(HabitacionTable Room)
        {
            try
            {
                Error_Message = null;

                if (runActionRemoteDo(Room.Id_Room, clsOperations.OP_WINDOW_CLOSE))
                {
                    // The remote close runs first, so a failed close never writes 0 locally.
                    return updateState(Room.Id_Room, 0);
                }
                else
                {
                    return false;
                }

            }
            catch
            {

                return false;
            }
        }

        /// <summary>
        /// Each window in the room's schema gets an OP_OSCILO_STATE row; false if any write fails.
        /// A room with no windows returns true and leaves Static_State unchanged.
        /// </summary>
        private static bool updateState(int id_room, int value)
        {
            try
            {
                bool stored = true;
                // The loop keeps going after a failed write, so every window still gets a row, and
                // stored only turns false.
                foreach (SchemaTable schema in SchemaDatabase.GetDatabase().GetAllByHabitacion(id_room))
                {
                    BlickStateTable blickInsert = new BlickStateTable();
                    blickInsert.Id_Window = schema.Id_Window;
                    blickInsert.Op = clsOperations.OP_OSCILO_STATE;
                    blickInsert.Value = value;
                    // Local time in the current culture's format.
                    blickInsert.Date = DateTime.Now.ToString();
                    // Set inside the loop, so it changes only when the room has at least one
                    // window.
                    Static_State = value;
                    if (!BlickStateDatabase.GetDatabase().setBlickState(blickInsert)) stored = false;
                }

                return stored;

            }
            catch
            {

                return false;
            }
        }
    }
}
