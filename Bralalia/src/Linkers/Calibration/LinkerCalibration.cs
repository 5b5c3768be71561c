/*
 * Starts, finishes and resets the calibration of one window, plus a separate control-stop action.
 * Each method checks the window's stored calibration record, runs the matching service for the
 * window's room and the current home, then changes that record. A window goes from no record, to a
 * record with only the window id after start, to Calibrated true after end, and reset deletes the
 * record, so the calls follow that order. Every method returns a bool and writes a message to its
 * class's static Error_Message on failure.
 */
using System;
using System.Linq;
using Modelo.Ventanas;
using Modelo.Schema;
using Core.Errors;
using Modelo.Calibration;
using Core.Services;

namespace Bralalia.Linkers.Calibration
{
    /// <summary>
    /// All members are static and shared by every caller. Each method here clears Error_Message at
    /// entry, so read it right after the call that failed and before another call runs.
    /// </summary>
    class LinkerCalibrationEssential
    {
        static public int Static_Position = 777;

        static public int Position = 0;

        static public string Date = null;

        static public string Error_Message = null;
        #region Member Funcitons public
        static public bool CalibrationStart_Click(VentanaTable Window, bool Remote) {
            try {
                Error_Message = null;
                // When isCalibrated reports false, no stored record is read and a new record with
                // only the window id is inserted once the service succeeds.
                if (CalibrationDatabase.GetDatabase().isCalibrated(Window.Id_Window) == false) {
                    // The room is the first schema entry for the window. ElementAt(0) throws when
                    // the window has no schema entry, and that lands in the catch with error 750.
                    using(CalibrationStart Service = new CalibrationStart(Core.Environment.clsEnvironment.Home, SchemaDatabase.GetDatabase().Get(Window.Id_Window).ElementAt(0).Id_Room, Window, Remote)) {

                        if (Service.run()) {
                            CalibrationDatabase.GetDatabase().Insertar(new CalibrationTable() { Id_Window = Window.Id_Window });
                            return true;
                        } else {
                            Error_Message = clsErrorCode.getMessage(Service.Error_Code);
                            return false;
                        }
                    }
                } else {
                    // A record already exists, so start runs again only while its Calibrated flag
                    // is still false. A started but unfinished calibration can therefore be
                    // started over.
                    CalibrationTable temp = CalibrationDatabase.GetDatabase().Get(Window.Id_Window);
                    if (temp.Calibrated == false) {
                        using (CalibrationStart Service = new CalibrationStart(Core.Environment.clsEnvironment.Home, SchemaDatabase.GetDatabase().Get(Window.Id_Window).ElementAt(0).Id_Room, Window, Remote)) {
                            if (Service.run()) {
                                CalibrationDatabase.GetDatabase().Insertar(new CalibrationTable() { Id_Window = Window.Id_Window });
                                return true;
                            } else {
                                Error_Message = clsErrorCode.getMessage(Service.Error_Code);
                                return false;
                            }
                        }
                    } else {
                        // The window is already fully calibrated, so start is refused with 781 and
                        // a reset is needed first.
                        Error_Message = clsErrorCode.getErrorMessage(781);
                        return false;
                    }
                }
            } catch (Exception) {
                Error_Message = clsErrorCode.getErrorMessage(750);
                return false;
            }
        }
        /// <summary>
        /// Needs a record that exists and is not yet calibrated. If the service succeeds, the flag
        /// is set to true and the same record is written back. A missing record gives 780 and an
        /// already calibrated one gives 781.
        /// </summary>
        static public bool CalibrationEnd_Click(VentanaTable Window, bool Remote) {
            try {
                Error_Message = null;
                if (CalibrationDatabase.GetDatabase().isCalibrated(Window.Id_Window)) {
                    CalibrationTable temp = CalibrationDatabase.GetDatabase().Get(Window.Id_Window);
                    if (temp.Calibrated == false) {
                        using (CalibrationEnd Service = new CalibrationEnd(Core.Environment.clsEnvironment.Home, SchemaDatabase.GetDatabase().Get(Window.Id_Window).ElementAt(0).Id_Room, Window, Remote)) {
                            if (Service.run()) {
                                temp.Calibrated = true;
                                CalibrationDatabase.GetDatabase().update(temp);
                                return true;
                            } else {
                                Error_Message = clsErrorCode.getMessage(Service.Error_Code);
                                return false;
                            }
                        }
                    } else {
                        Error_Message = clsErrorCode.getErrorMessage(781);
                        return false;
                    }
                } else {
                    Error_Message = clsErrorCode.getErrorMessage(780);
                    return false;
                }
            } catch (Exception) {
                Error_Message = clsErrorCode.getErrorMessage(750);
                return false;
            }
        }
        /// <summary>
        /// Only a record with Calibrated true is reset. If the service succeeds, the record is
        /// deleted, so the next start begins from no record. A missing record and an unfinished one
        /// both report 780.
        /// </summary>
        static public bool CalibrationReset_Click(VentanaTable Window, bool Remote) {
            try {
                Error_Message = null;
                if (CalibrationDatabase.GetDatabase().isCalibrated(Window.Id_Window)) {
                    CalibrationTable temp = CalibrationDatabase.GetDatabase().Get(Window.Id_Window);
                    if (temp.Calibrated == true) {
                        using (CalibrationReset Service = new CalibrationReset(Core.Environment.clsEnvironment.Home, SchemaDatabase.GetDatabase().Get(Window.Id_Window).ElementAt(0).Id_Room, Window, 0, Remote)) {
                            if (Service.run()) {
                                CalibrationDatabase.GetDatabase().delete(temp);
                                return true;
                            } else {
                                Error_Message = clsErrorCode.getMessage(Service.Error_Code);
                                return false;
                            }
                        }
                    } else {
                        Error_Message = clsErrorCode.getErrorMessage(780);
                        return false;
                    }
                } else {
                    Error_Message = clsErrorCode.getErrorMessage(780);
                    return false;
                }
            } catch (Exception) {
                Error_Message = clsErrorCode.getErrorMessage(750);
                return false;
            }
        }
        #endregion


    }

    /// <summary>
    /// This class has its own Error_Message, separate from the one above. ControlStop_LongClick
    /// only writes it on failure and never clears it, so after a success it still holds the earlier
    /// text.
    /// </summary>
    static public class LinkerCalibration
    {
        static public string Error_Message = null;
        #region Member Funcitons public
        static public bool ControlStop_LongClick(VentanaTable Window) {
            try {
                // A failed run and a thrown exception both report 750. The methods above report
                // the service's own code instead.
                using (clsCalibration Service = new clsCalibration(Core.Environment.clsEnvironment.Home, SchemaDatabase.GetDatabase().Get(Window.Id_Window).ElementAt(0).Id_Room, Window, false)) {
                    if (Service.run()) {
                        return true;
                    } else {
                        Error_Message = clsErrorCode.getErrorMessage(750);
                        return false;
                    }
                }
            } catch (Exception) {
                Error_Message = clsErrorCode.getErrorMessage(750);
                return false;
            }
        }
        #endregion
    }
}
