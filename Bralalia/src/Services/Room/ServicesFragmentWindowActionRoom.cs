using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Bralalia.Comunicaciones;
using Bralalia.Linkers.Room;
using Core.Environment;
using Core.Errors;
using Modelo.Control_Configuration;
using Modelo.Habitaciones;
using Newtonsoft.Json;

namespace Bralalia.Services.Room
{
    /// <summary>
    /// Open, close and stop buttons for the windows of one room, through LinkerWindowActionRoom,
    /// on the home's layout. As on the home's screen, an action is disabled after seven successful
    /// presses in a row, until another action succeeds.
    /// </summary>
    public class ServicesFragmentWindowActionRoom : AndroidX.Fragment.App.Fragment
    {
        public HabitacionTable habitacion;

        /// <summary>
        /// Consecutive successful presses of open, close and stop.
        /// </summary>
        private readonly int[] Presses = new int[3];

        public ServicesFragmentWindowActionRoom()
        {
        }

        public ServicesFragmentWindowActionRoom(HabitacionTable habitacion)
        {
            this.habitacion = habitacion;
            // Also kept in Arguments, so a fragment that the system recreates finds its room again.
            Arguments = new Bundle();
            Arguments.PutString("habitacion", JsonConvert.SerializeObject(habitacion));
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            habitacion ??= JsonConvert.DeserializeObject<HabitacionTable>(Arguments.GetString("habitacion"));
            View view = inflater.Inflate(Resource.Layout.S17_Oscilobatiente, container, false);
            // With a control record for the current Id and Home, open and close are swapped, as on
            // the home's screen.
            bool swap = ControlDatabase.GetDatabase().Existe(clsEnvironment.Id, clsEnvironment.Home);
            view.FindViewById<ImageButton>(Resource.Id.open_oscilo).Click += (s, e) => actionDo(swap ? 1 : 0);
            view.FindViewById<ImageButton>(Resource.Id.close_oscilo).Click += (s, e) => actionDo(swap ? 0 : 1);
            view.FindViewById<ImageButton>(Resource.Id.stop_oscilo).Click += (s, e) => actionDo(2);
            return view;
        }

        /// <summary>
        /// 0 opens, 1 closes, 2 stops by sending close when Static_State is 1 and open otherwise.
        /// A failed send shows the linker's error and leaves the counters untouched.
        /// </summary>
        private void actionDo(int action)
        {
            ComunicacionesClase.ComprobarComunicaciones();
            if (!ComunicacionesClase.isConexion())
            {
                Toast.MakeText(Activity, clsErrorCode.getErrorMessage(755), ToastLength.Short).Show();
                return;
            }
            if (Presses[action] > 6)
                return;

            bool open = action == 0 || action == 2 && LinkerWindowActionRoom.Static_State != 1;
            if (!(open ? LinkerWindowActionRoom.ControlOpen_Click(habitacion) : LinkerWindowActionRoom.ControlClose_Click(habitacion)))
            {
                Toast.MakeText(Activity, LinkerWindowActionRoom.Error_Message, ToastLength.Short).Show();
                return;
            }
            int[] done = { Resource.String.WindowActionToastActionOpen, Resource.String.WindowActionToastActionClose, Resource.String.WindowActionToastActionStop };
            Toast.MakeText(Activity, GetString(done[action]), ToastLength.Short).Show();
            if (Presses[action] > 5)
                Toast.MakeText(Activity, GetString(Resource.String.WindowActionToastDisconnect), ToastLength.Short).Show();

            int presses = Presses[action] + 1;
            Array.Clear(Presses, 0, Presses.Length);
            Presses[action] = presses;
        }
    }
}
