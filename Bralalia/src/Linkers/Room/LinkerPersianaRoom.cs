/*
 * Raises, stops or lowers the blinds of every window in a room, either through the remote service
 * in one call or locally by starting one task per window and waiting for them. The local path runs
 * on static state: the Control methods reset the counters, runActionLocal counts the target
 * windows and starts the tasks, each task lowers MyMutex when done and raises Exito on success,
 * and Semaphore polls until MyMutex reaches zero or the Intents budget runs out. The result then
 * compares Exito with WindowsDo. Two local operations running at once would share and reset the
 * same counters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;

using Bralalia.Services;
using Modelo.Habitaciones;
using Core.Operations;
using Modelo.Schema;
using System.Threading;
using System.Collections;
using Core.Connection.Ping.Free;
using Modelo.WindowConnection;
using Modelo.Ventanas;
using Modelo.Servicios;
using Core.Errors;

namespace Bralalia.Linkers.Room
{
    public static class LinkerPersianaRoom
    {
        /// <summary>
        /// Number of per-window tasks counted as successful in the current local operation.
        /// </summary>
        public static int Exito = 0;
        /// <summary>
        /// Number of windows a local operation started a task for; Exito must reach this for the
        /// operation to succeed.
        /// </summary>
        public static int WindowsDo = 0;
        /// <summary>
        /// Tasks still outstanding; raised before any task starts and lowered by each task under
        /// Locked.
        /// </summary>
        private static int MyMutex = 0;
        public static bool Result = true;
        public static string Error_Message = null;
        private static Object Locked = new Object();
        /// <summary>
        /// Wait budget in 750 ms polling steps, built by setIntent: 4 per window whose connection
        /// is marked Local, 2 per other window.
        /// </summary>
        private static int Intents = 0;

        /// <summary>
        /// Maps window id to its Local flag so each task knows whether to ping first; adding the
        /// same window id twice throws, which the Control method's catch turns into false.
        /// </summary>
        private static IDictionary<string, bool> Connections = new Dictionary<string, bool>();

        private static StringBuilder Windows = new StringBuilder();

        #region MetodosLocales
        /// <summary>
        /// Picks the remote service matching Op and runs it for the whole room with no window
        /// given; an Op other than down, stop or up returns true without doing anything. On failure
        /// the service's error code becomes Error_Message.
        /// </summary>
        public static bool runActionRemoteDo(int Id_Room, int Op)
        {
            if (Op == clsOperations.OP_DOWN)
            {

                using (Core.Services.Bajar _Bajar = new Core.Services.Bajar(Core.Environment.clsEnvironment.Home, Id_Room, null, false))
                {

                    if (!_Bajar.run())
                    {
                        Error_Message = Core.Errors.clsErrorCode.getMessage(_Bajar.Error_Code);
                        return false;
                    }
                }
            }
            else if (Op == clsOperations.OP_STOP)
            {

                using (Core.Services.Stop _Stop = new Core.Services.Stop(Core.Environment.clsEnvironment.Home, Id_Room, null, false))
                {

                    if (!_Stop.run())
                    {
                        Error_Message = Core.Errors.clsErrorCode.getMessage(_Stop.Error_Code);
                        return false;
                    }
                }
            }
            else if (Op == clsOperations.OP_UP)
            {

                using (Core.Services.Subir _Subir = new Core.Services.Subir(Core.Environment.clsEnvironment.Home, Id_Room, null, false))
                {

                    if (!_Subir.run())
                    {
                        Error_Message = Core.Errors.clsErrorCode.getMessage(_Subir.Error_Code);
                        return false;
                    }
                }

            }

            return true;
        }

        public static void runActionLocal(int id_room, int Op)
        {
            // Counters and the connection map are reset per operation; Exito and MyMutex are reset
            // by the callers just before this call.
            WindowsDo = 0;
            Intents = 0;
            if (Connections.Count > 0)
            {
                Connections.Clear();
            }

            List<VentanaTable> Ventanas = new List<VentanaTable>();

            foreach (SchemaTable schema in SchemaDatabase.GetDatabase().GetAllByHabitacion(id_room, Core.Environment.clsEnvironment.Home, Core.Environment.clsEnvironment.Id))
            {
                VentanaTable myWindow = VentanaDatabase.GetDatabase().Get(schema.Id_Window);

                // Every S3 window adds to Intents, but only those with a non-empty IP get a task
                // and count in MyMutex and WindowsDo. Two local windows and one non-local window,
                // all with IPs, give Intents 10 (up to 7.5 s of waiting), MyMutex 3 and WindowsDo
                // 3.
                if (ServicioDatabase.GetDatabase().Existe("S3", schema.Id_Window))
                {
                    if (WindowConnectionDatabase.GetDatabase().Get(myWindow.Id_Window).Local)
                    {
                        LinkerPersianaRoom.setIntent(4);
                        LinkerPersianaRoom.Connections.Add(myWindow.Id_Window, true);
                    }
                    else
                    {
                        LinkerPersianaRoom.setIntent(2);
                        LinkerPersianaRoom.Connections.Add(myWindow.Id_Window, false);
                    }

                    if (myWindow.Ip != "")
                    {
                        Ventanas.Add(myWindow);
                        MyMutex++;
                        WindowsDo++;
                    }
                }
            }
            // Tasks start only after the loop, so MyMutex already holds the full count before any
            // task can lower it.
            foreach (VentanaTable Window in Ventanas)
            {
                if (Op == clsOperations.OP_DOWN)
                {
                    // The lambda looks up the window's Local flag in Connections when the task
                    // runs.
                    new System.Threading.Tasks.Task(() => runDown(id_room, Window, Connections[Window.Id_Window])).Start();
                }
                else if (Op == clsOperations.OP_STOP)
                {
                    new System.Threading.Tasks.Task(() => runStop(id_room, Window, Connections[Window.Id_Window])).Start();
                }
                else if (Op == clsOperations.OP_UP)
                {
                    new System.Threading.Tasks.Task(() => runUp(id_room, Window, Connections[Window.Id_Window])).Start();
                }

            }



        }



        /// <summary>
        /// Runs the local raise for one window: a window not marked Local is pinged on the local
        /// port first, and a failed ping or an exception marks it unreachable.
        /// </summary>
        private static void runUp(int id_room, VentanaTable window, bool connection)
        {
            bool reachable = true;

            if (!connection)
            {

                try
                {
                    using (clsConnection windowConnection = new clsConnection())
                    {

                        Addresing Equipo = new Addresing(window.Ip, Core.Connection.Globals.Ports.LOCAL);

                        reachable = windowConnection.ping(Equipo);

                       windowConnection.closeConnection();
                    }
                
                }
                catch
                {
                    reachable = false;
                }
            }

            if (reachable)
            {
                using (Core.Services.Subir _Subir = new Core.Services.Subir(Core.Environment.clsEnvironment.Home, id_room, window, true))
                {
                    // A successful run marks the window's connection Local, so the next operation
                    // skips the ping and gives it 4 polling steps; a failed run clears the flag,
                    // so the next one pings first and gives 2.
                    if (_Subir.run())
                    {
                        // Several tasks can run this at once, so the increment is atomic.
                        Interlocked.Increment(ref Exito);
                        WindowConnectionTable myConnUpd = WindowConnectionDatabase.GetDatabase().Get(window.Id_Window);
                        if (!myConnUpd.Local)
                        {
                            myConnUpd.Local = true;
                            WindowConnectionDatabase.GetDatabase().update(myConnUpd);
                        }
                    }
                    else
                    {
                        WindowConnectionTable myConnUpd = WindowConnectionDatabase.GetDatabase().Get(window.Id_Window);
                        if (myConnUpd.Local)
                        {
                            myConnUpd.Local = false;
                            WindowConnectionDatabase.GetDatabase().update(myConnUpd);
                        }
                    }
                    // Lowering MyMutex is what lets Semaphore stop waiting before its budget runs
                    // out.
                    lock (Locked)
                    {
                        MyMutex--;
                    }
                    return;
                }
            }
            else
            {
                Interlocked.Increment(ref Exito);
                lock (Locked)
                {
                    MyMutex--;
                }
            }

        }

        /// <summary>
        /// Same steps as runUp, using the lower service.
        /// </summary>
        private static void runDown(int id_room, VentanaTable window, bool connection)
        {
            bool reachable = true;

            if (!connection)
            {

                try
                {
                    using (clsConnection windowConnection = new clsConnection())
                    {

                        Addresing Equipo = new Addresing(window.Ip, Core.Connection.Globals.Ports.LOCAL);

                        reachable = windowConnection.ping(Equipo);

                        windowConnection.closeConnection();
                    }                    

                }
                catch
                {
                    reachable = false;
                }
            }

            if (reachable)
            {
                using (Core.Services.Bajar _Bajar = new Core.Services.Bajar(Core.Environment.clsEnvironment.Home, id_room, window, true))
                {
                    if (_Bajar.run())
                    {
                        Interlocked.Increment(ref Exito);
                        WindowConnectionTable myConnUpd = WindowConnectionDatabase.GetDatabase().Get(window.Id_Window);
                        if (!myConnUpd.Local)
                        {
                            myConnUpd.Local = true;
                            WindowConnectionDatabase.GetDatabase().update(myConnUpd);
                        }
                    }
                    else
                    {
                        WindowConnectionTable myConnUpd = WindowConnectionDatabase.GetDatabase().Get(window.Id_Window);
                        if (myConnUpd.Local)
                        {
                            myConnUpd.Local = false;
                            WindowConnectionDatabase.GetDatabase().update(myConnUpd);
                        }
                    }
                    lock (Locked)
                    {
                        MyMutex--;
                    }
                    return;
                }
            }
            else
            {
                Interlocked.Increment(ref Exito);
                lock (Locked)
                {
                    MyMutex--;
                }
            }

        }

        /// <summary>
        /// Same steps as runUp, using the stop service.
        /// </summary>
        private static void runStop(int id_room, VentanaTable window, bool connection)
        {
            bool reachable = true;

            if (!connection)
            {

                try
                {
                    using (clsConnection windowConnection = new clsConnection())
                    {
                        Addresing Equipo = new Addresing(window.Ip, Core.Connection.Globals.Ports.LOCAL);

                        reachable = windowConnection.ping(Equipo);

                        windowConnection.closeConnection();
                    }                    
                }
                catch
                {
                    reachable = false;
                }

            }

            if (reachable)
            {
                using (Core.Services.Stop _Stop = new Core.Services.Stop(Core.Environment.clsEnvironment.Home, id_room, window, true))
                {
                    if (_Stop.run())
                    {
                        Interlocked.Increment(ref Exito);
                        WindowConnectionTable myConnUpd = WindowConnectionDatabase.GetDatabase().Get(window.Id_Window);
                        if (!myConnUpd.Local)
                        {
                            myConnUpd.Local = true;
                            WindowConnectionDatabase.GetDatabase().update(myConnUpd);
                        }
                    }
                    else
                    {
                        WindowConnectionTable myConnUpd = WindowConnectionDatabase.GetDatabase().Get(window.Id_Window);
                        if (myConnUpd.Local)
                        {
                            myConnUpd.Local = false;
                            WindowConnectionDatabase.GetDatabase().update(myConnUpd);
                        }
                    }
                    lock (Locked)
                    {
                        MyMutex--;
                    }
                    return;
                }
            }
            else
            {
                Interlocked.Increment(ref Exito);
                lock (Locked)
                {
                    MyMutex--;
                }
            }

        }

        private static void setIntent(int value)
        {
            Intents += value;
        }

        /// <summary>
        /// Sleeps 750 ms per step until no tasks are outstanding or Intents steps have passed, then
        /// returns true in every case. With no target windows Intents is 0 and it returns at once.
        /// </summary>
        public static bool Semaphore(int Windows)
        {
            for (int i = 0; MyMutex > 0 && i < Intents; i++)
            {
                Thread.Sleep(750);
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Error_Message is cleared first so an older message is not reported; an exception returns
        /// false with it still null.
        /// </summary>
        public static bool ControlUp_Click(HabitacionTable Room, bool Is_Local)
        {
            try
            {
                Error_Message = null;
                if (Is_Local)
                {

                    Exito = 0;
                    MyMutex = 0;

                    runActionLocal(Room.Id_Room, clsOperations.OP_UP);

                    // If the wait ends on the budget while tasks are still running, Exito is below
                    // WindowsDo and the call fails with error 775. With no windows at all, 0
                    // equals 0 and the call succeeds.
                    Semaphore(MyMutex);

                    if (Exito == WindowsDo)
                    {
                        return true;
                    }
                    else
                    {
                        Error_Message = clsErrorCode.getErrorMessage(775);
                        return false;
                    }
                }
                else
                {
                    return runActionRemoteDo(Room.Id_Room, clsOperations.OP_UP);
                }

            }
            catch
            {

                return false;
            }
        }

        /// <summary>
        /// Same flow as ControlUp_Click with the stop action and error 777 when the counts differ.
        /// </summary>
        public static bool ControlStop_Click(HabitacionTable Room, bool Is_Local)
        {
            try
            {
                Error_Message = null;
                if (Is_Local)
                {
                    Exito = 0;
                    MyMutex = 0;

                    runActionLocal(Room.Id_Room, clsOperations.OP_STOP);

                    Semaphore(MyMutex);

                    if (Exito == WindowsDo)
                    {
                        return true;
                    }
                    else
                    {
                        Error_Message = clsErrorCode.getErrorMessage(777);
                        return false;
                    }
                }
                else
                {
                    return runActionRemoteDo(Room.Id_Room, clsOperations.OP_STOP);
                }
            }
            catch
            {

                return false;
            }
        }

        /// <summary>
        /// Same flow as ControlUp_Click with the lower action and error 776 when the counts differ.
        /// </summary>
        public static bool ControlDown_Click(HabitacionTable Room, bool Is_Local)
        {
            try
            {
                Error_Message = null;
                if (Is_Local)
                {
                    Exito = 0;
                    MyMutex = 0;
                    runActionLocal(Room.Id_Room, clsOperations.OP_DOWN);

                    Semaphore(MyMutex);

                    if (Exito == WindowsDo)
                    {
                        return true;
                    }
                    else
                    {
                        Error_Message = clsErrorCode.getErrorMessage(776);
                        return false;
                    }
                }
                else
                {
                    return runActionRemoteDo(Room.Id_Room, clsOperations.OP_DOWN);
                }

            }
            catch
            {

                return false;
            }
        }
    }
}
