using Core.Controls;
using Core.Operations;
using Core.Services.Types;
using Modelo.Request;
using Modelo.Ventanas;
using System;

namespace Core.Services
{
    /// <summary>
    /// Reads the blind position and maps the raw value to a level from 1 to 5. Position keeps the
    /// unmapped value.
    /// </summary>
    public class StateBlind : Informer, IDisposable
    {
        /// <summary>
        /// One instance is shared across the process. GetStateBlind(Window) creates it, and Dispose
        /// clears it.
        /// </summary>
        private static StateBlind instance;
        private RequestTable RTable;
        private int Code = clsOperations.OP_POSITION_BLIND;
        private bool Local = false;
        private int Type = clsTypes.TYPE_SENSOR;
        private string Windows = null;
        /// <summary>
        /// Starts at 1 and is reset to 1 when a request is refused.
        /// </summary>
        public int Position = 1;
        public string Date;


        public StateBlind(VentanaTable Window) : base(Window) { }
        public StateBlind(string windows) { Windows = windows; }

        //getter
        public static StateBlind GetStateBlind()
        {
            if (instance == null) { return null; }
            return instance;
        }

        //setter
        public static StateBlind GetStateBlind(VentanaTable Window)
        {
            if (instance == null)
            {
                instance = new StateBlind(Window);
                return instance;
            }

            instance.Window = Window; //por si hubieran cambios de ajustes
            return instance;
        }

        /// <summary>
        /// Maps a raw position to a level: 0–15 gives 5, 16–35 gives 4, 36–59 gives 3, 60–90 gives
        /// 2, and above 90 gives 1. Negative values give 777. For example, 60 maps to 2.
        /// </summary>
        private int positionFilter(int Position)
        {
            try
            {
                if ((Position >= 0) && (Position <= 15)) { return 5; }
                if ((Position > 15) && (Position <= 35)) { return 4; }
                if ((Position > 35) && (Position <= 59)) { return 3; }
                if ((Position > 59) && (Position <= 90)) { return 2; }
                if (Position > 90) { return 1; }
                return 777;
            }
            catch
            {
                return 777;
            }
        }

        /// <summary>
        /// Uses the same bands as positionFilter except that 36–65 gives 3 and 66–90 gives 2. So 60
        /// maps to 3 here but to 2 in positionFilter.
        /// </summary>
        private int multiPositionFilter(int Position)
        {
            try
            {
                if ((Position >= 0) && (Position <= 15)) { return 5; }
                if ((Position > 15) && (Position <= 35)) { return 4; }
                if ((Position > 35) && (Position <= 65)) { return 3; }
                if ((Position > 65) && (Position <= 90)) { return 2; }
                if (Position > 90) { return 1; }
                return 777;
            }
            catch
            {
                return 777;
            }
        }

        /// <summary>
        /// Returns the mapped level, or 777 when there is no table, the request was refused, or an
        /// exception occurs.
        /// </summary>
        public int run()
        {
            try
            {
                RTable = handleRequest(Local, Code);

                // Only the timestamp is updated here, and it is taken locally. Position keeps its
                // previous value.
                if (RTable == null) 
                {
                    Date = DateTime.Now.ToString();
                    return 777; 
                }

                // The timestamp is the table's Date and Time concatenated as strings, with no
                // separator added.
                Date = RTable.Date + RTable.Time;

                if (!RTable.Ack) 
                {
                    Position = 1;
                    return 777; 
                }

                // Position stores the raw value, while the caller receives the mapped level.
                Position = Convert.ToInt32(RTable.Value);
                return positionFilter(Convert.ToInt32(RTable.Value));
            }
            catch
            {
                return 777;
            }
        }

        /// <summary>
        /// Reads the positions of all windows in Windows with one remote call. Each successful
        /// value is replaced in place by its multiPositionFilter level.
        /// </summary>
        public CyviZa.Remote_Multisensor.Remote_Data multiRun(bool Static)
        {
            try
            {
                CyviZa.Remote_Multisensor.Remote_Data silenceCheck;
                using (CyviZa.Remote_Multisensor.clsRemoteMultisensor API = new CyviZa.Remote_Multisensor.clsRemoteMultisensor())
                { silenceCheck = API.getDo(Environment.clsEnvironment.Id, Environment.clsEnvironment.Pin, Environment.clsEnvironment.Home, clsOperations.OP_POSITION_BLIND, Windows); }

                if (silenceCheck != null) 
                {

                    // No success list leaves the data unmapped, but it is still returned.
                    if (silenceCheck.Windows_Success_Data != null)
                    {
                        // i follows the foreach order, so each mapped value is written back to the
                        // same element it was read from.
                        int i = 0;
                        foreach (CyviZa.Remote_Multisensor.Window_Success window in silenceCheck.Windows_Success_Data)
                        {
                            silenceCheck.Windows_Success_Data[i].Value = multiPositionFilter(Convert.ToInt32(window.Value));
                            i++;
                        }
                    }
                    return silenceCheck;
                }

                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Clears the shared instance first, so the next GetStateBlind(Window) builds a new one.
        /// </summary>
        public void Dispose() { instance = null; GC.SuppressFinalize(this); base.Dispose(); }
    }
}
