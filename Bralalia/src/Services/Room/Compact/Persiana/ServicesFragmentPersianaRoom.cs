/*
 * Builds one room's screen of up, stop and down buttons, each forwarding a press to
 * LinkerPersianaRoom once ComunicacionesClase reports a connection. OnCreateView restores the room
 * from Arguments when needed and inflates one of two layouts chosen by the code stored in
 * ViewsDatabase, then init wires the buttons. The change menu item switches that code and rebuilds
 * the view in place. Counters and flags per direction stop sending after a run of presses, and a
 * successful press of a different button enables them again. OnDestroy calls Dispose to unhook
 * handlers and release views.
 */
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using System;
using static Android.Views.View;
using Bralalia.Linkers.Room;
using Bralalia.Comunicaciones;
using Modelo.Control_Configuration;
using Modelo.Habitaciones;
using Modelo.Views;
using Core.Errors;
using Core.Environment;

using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Content;
using Newtonsoft.Json;

namespace Bralalia.Services.Room.Compact.Persiana
{
    public class ServicesFragmentPersianaRoom : AndroidX.Fragment.App.Fragment
    {

        public AppCompatImageButton ControlUp;
        public AppCompatImageButton ControlStop;
        public AppCompatImageButton ControlDown;
        public Modelo.Habitaciones.HabitacionTable habitacion;
        public View view;
        public Activity activity;
        private LayoutInflater Inflater;
        private ViewGroup Container;
        private Bundle SavedInstanceState;
        /// <summary>
        /// Current layout code; only "S3_AA" or "S3_AB" is stored here by OnCreateView or
        /// changeView.
        /// </summary>
        public string Code_View;
        /// <summary>
        /// Consecutive successful sends per direction, each set back to 0 when another button's
        /// send succeeds.
        /// </summary>
        private int Ind_Upping;
        private int Ind_Downing;
        private int Ind_Stopping;
        /// <summary>
        /// Per-direction gates checked by the click handlers; all start open.
        /// </summary>
        private bool Upping = true;
        private bool Downing = true;
        private bool Stopping = true;
        /// <summary>
        /// Android recreates fragments with this constructor, so habitacion stays null until
        /// OnCreateView reads it back from Arguments.
        /// </summary>
        public ServicesFragmentPersianaRoom()
        {
            habitacion = null;
        }
        public ServicesFragmentPersianaRoom(Modelo.Habitaciones.HabitacionTable habitacion)
        {
            this.habitacion = habitacion;
            // Also kept in Arguments, so a fragment that the system recreates finds its room again.
            Arguments = new Bundle();
            Arguments.PutString("habitacion", JsonConvert.SerializeObject(habitacion));
        }
        #region Override
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            try
            {
                inflater.Inflate(Resource.Menu.Filter, menu);
            }
            catch
            {
                // Falls back to the base menu handling on failure.
                base.OnCreateOptionsMenu(menu, inflater);
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {
                // The change item returns whatever changeView returns; other items go to the base
                // class, and an exception yields false.
                if (item.ItemId == Resource.Id.change)
                {
                    return changeView();
                }
                return base.OnOptionsItemSelected(item);
            }
            catch
            {
                return false;
            }
        }

        public override void OnDestroy()
        {
            try
            {
                // The base call comes first, then Dispose; exceptions from both are swallowed.
                base.OnDestroy();
                Dispose();
            }
            catch
            {

            }
        }
        #endregion

        #region Override Create View
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                // A null habitacion means the fragment came back through the parameterless
                // constructor, so it is read from the JSON the other constructor stored; missing
                // Arguments throws into the catch.
                habitacion ??= JsonConvert.DeserializeObject<Modelo.Habitaciones.HabitacionTable>(Arguments.GetString("habitacion"));
                Inflater = inflater;
                Container = container;
                SavedInstanceState = savedInstanceState;

                // Enables the options menu so OnCreateOptionsMenu runs and the change item
                // appears.
                HasOptionsMenu = true;
                Code_View = ViewsDatabase.GetDatabase().GetActive();
                // With the null-conditional, a null code gives null, which is not "S3_AA", so it
                // falls to "S3_AB"; a padded " S3_AA " still matches after trimming and is stored
                // without the spaces.
                if (Code_View?.Trim() == "S3_AA")
                {
                    Code_View = "S3_AA";
                    view = Inflater.Inflate(Resource.Layout.Service_Persiana_aa, Container, false);
                }
                else
                {
                    Code_View = "S3_AB";
                    view = Inflater.Inflate(Resource.Layout.Service_Persiana_ab, Container, false);
                }

                // Button lookup in init depends on the view inflated just above.
                init(view);
                return view;
            }
            catch
            {
                // On any exception no view is created.
                return null;
            }
        }

        private bool changeView()
        {
            try
            {
                // Toggles the code and saves it so that the rebuilt view reads the new value; a
                // null code throws on Trim and goes to the catch.
                if (Code_View.Trim() == "S3_AA")
                {
                    Code_View = "S3_AB";
                    ViewsDatabase.GetDatabase().SetActive(Code_View);
                }
                else
                {
                    Code_View = "S3_AA";
                    ViewsDatabase.GetDatabase().SetActive(Code_View);
                }

                /* Obtenemos y comenzamos la transacción */
                AndroidX.Fragment.App.FragmentTransaction fragTransaction = FragmentManager.BeginTransaction();
                // Detach then attach, committed together, makes the fragment run OnCreateView
                // again, inflating the newly selected layout and wiring fresh buttons through
                // init.
                fragTransaction.Detach(this);
                fragTransaction.Attach(this);
                fragTransaction.Commit();
                return true;
            }
            catch
            {
                // Message 791 is shown on the activity stored by init.
                Android.Widget.Toast.MakeText(activity, clsErrorCode.getErrorMessage(791), ToastLength.Long).Show();
                return false;
            }
        }
        #endregion

        #region Events
        private void ControlUp_Click(object sender, EventArgs e)
        {
            // Trace: the first six successful presses raise Ind_Upping from 0 to 6; the seventh
            // still sends, then finds 6 > 5 and clears Upping, so up presses do nothing until stop
            // or down succeeds.
            if (Upping == true)
            {
                // The connection is checked anew on each press; while it is down, only a toast is
                // shown and all counters and flags stay as they were.
                ComunicacionesClase.ComprobarComunicaciones();

                if (ComunicacionesClase.isConexion())
                {
                    LinkerPersianaRoom.ControlUp_Click(habitacion, ComunicacionesClase.isLocalRoom(habitacion));
                    if (Ind_Upping > 5)
                    {
                        Upping = false;
                    }  
                    Ind_Upping++;
                    // An up send that succeeds reopens stop and down and zeroes their counts.
                    Stopping = true;
                    Ind_Stopping = 0;
                    Downing = true;
                    Ind_Downing = 0;
                }
                else
                {
                    Toast.MakeText(this.Activity, clsErrorCode.getErrorMessage(755), ToastLength.Long).Show();
                }
            }
        }

      

        private void ControlStop_Click(object sender, EventArgs e)
        {
            // Stop follows the same rule: after seven consecutive sends it is gated until up or
            // down succeeds.
            if (Stopping == true)
            {
                ComunicacionesClase.ComprobarComunicaciones();

                if (ComunicacionesClase.isConexion())
                {

                    LinkerPersianaRoom.ControlStop_Click(habitacion, ComunicacionesClase.isLocalRoom(habitacion));

                    if (Ind_Stopping > 5)
                    {
                        Stopping = false;
                    }
                    Ind_Stopping++;
                    Upping = true;
                    Ind_Upping = 0;
                    Downing = true;
                    Ind_Downing = 0;
                }
                else
                {
                    Toast.MakeText(this.Activity, clsErrorCode.getErrorMessage(755), ToastLength.Long).Show();
                }
            }
        }

        private void ControlDown_Click(object sender, EventArgs e)
        {
            // Down is gated after seven consecutive sends and reopened by a successful up or stop.
            if (Downing == true)
            {
                ComunicacionesClase.ComprobarComunicaciones();

                if (ComunicacionesClase.isConexion())
                {

                    LinkerPersianaRoom.ControlDown_Click(habitacion, ComunicacionesClase.isLocalRoom(habitacion));


                    if (Ind_Downing > 5)
                    {
                        Downing = false;
                    }
                    Ind_Downing++;
                    Upping = true;
                    Ind_Upping = 0;
                    Stopping = true;
                    Ind_Stopping = 0;

                }
                else
                {
                    Toast.MakeText(this.Activity, clsErrorCode.getErrorMessage(755), ToastLength.Long).Show();
                }
            }
        }




        #endregion

        #region Private Methods
        /// <summary>
        /// Inits  component of UI
        /// </summary>
        private void init(View view)
        {
            this.view = view;
            this.activity = Activity;
            ControlUp = view.FindViewById<AppCompatImageButton>(Resource.Id.OnButton);
            ControlStop = view.FindViewById<AppCompatImageButton>(Resource.Id.StopButton);
            ControlDown = view.FindViewById<AppCompatImageButton>(Resource.Id.OffButton);

            // If ControlDatabase holds an entry for clsEnvironment Id and Home, the up button is
            // wired to ControlDown_Click and the down button to ControlUp_Click; otherwise each
            // runs its own handler, and stop is the same in both cases.
            if (ControlDatabase.GetDatabase().Existe(clsEnvironment.Id, clsEnvironment.Home))
            {
                this.ControlUp.Click += new System.EventHandler(this.ControlDown_Click);
                this.ControlDown.Click += new System.EventHandler(this.ControlUp_Click);
            }
            else
            {
                this.ControlUp.Click += new System.EventHandler(this.ControlUp_Click);
                this.ControlDown.Click += new System.EventHandler(this.ControlDown_Click);
            }

            this.ControlStop.Click += new System.EventHandler(this.ControlStop_Click);

        }

        /// <summary>
        /// Unsubscribes, disposes and nulls in three independent try blocks so one failing step
        /// does not stop the later ones; no exception leaves this method.
        /// </summary>
        public void Dispose()
        {
            try
            {
                try
                {
                    // Follows init's branch; delegates for the same method and target compare
                    // equal, so these remove what init attached as long as the query gives the
                    // same answer.
                    if (ControlDatabase.GetDatabase().Existe(clsEnvironment.Id, clsEnvironment.Home))
                    {
                        this.ControlUp.Click -= new System.EventHandler(this.ControlDown_Click);
                        this.ControlDown.Click -= new System.EventHandler(this.ControlUp_Click);
                    }
                    else
                    {
                        this.ControlUp.Click -= new System.EventHandler(this.ControlUp_Click);
                        this.ControlDown.Click -= new System.EventHandler(this.ControlDown_Click);
                    }

                    this.ControlStop.Click -= new System.EventHandler(this.ControlStop_Click);
                }
                catch (Exception)
                {

                }
                try
                {
                    // A throw from any of these disposals skips only the rest of this block.
                    view.Dispose();
                    Inflater.Dispose();
                    Container.Dispose();
                    ControlUp.Dispose();
                    ControlStop.Dispose();
                    ControlDown.Dispose();
                }
                catch (Exception)
                {

                }
                try
                {
                    // Clears these references before the forced collection; view, activity and
                    // habitacion are left set.
                    ControlDown = null;
                    Inflater = null;
                    Container = null;
                    ControlUp = null;
                    ControlStop = null;

                }
                catch (Exception)
                {

                }
                GC.Collect();
            }
            catch
            {

            }
        }
        #endregion


    }
}
