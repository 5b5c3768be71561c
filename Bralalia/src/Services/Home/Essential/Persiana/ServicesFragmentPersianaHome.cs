/*
 * Shows three blind controls (up, stop and down) for the current home and lets the user switch
 * between two layouts from the options menu. OnCreateView reads the active view code from
 * ViewsDatabase, inflates the matching layout and calls init, which finds and wires the buttons.
 * changeView flips and stores the code, then detaches and reattaches the fragment so OnCreateView
 * runs again with the other layout. Each click handler checks the connection, forwards the command
 * to LinkerPersianaHome, and updates per-direction flags and counters that ignore a direction
 * after seven consecutive sends. OnDestroy calls Dispose, which removes the wiring done in init.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using Bralalia.Comunicaciones;
using Bralalia.Linkers.Home;
using Core.Errors;
using Modelo.Control_Configuration;
using Modelo.Viviendas;
using Modelo.Views;
using System;

namespace Bralalia.Services.Home.Essential.Persiana
{
    public class ServicesFragmentPersianaHome : Fragment
    {
        public AppCompatImageButton ControlUp;
        public AppCompatImageButton ControlStop;
        public AppCompatImageButton ControlDown;


        public ViviendaTable home;

        public View view;
        public Activity activity;

        LayoutInflater Inflater;
        ViewGroup Container;
        Bundle SavedInstanceState;

        public string Code_View;

        /// <summary>
        /// Each direction has an enable flag and a count of consecutive successful sends; a
        /// successful press of any other button re-enables the other two directions and zeroes
        /// their counts.
        /// </summary>
        private bool Upping = true;
        private bool Downing = true;
        private bool Stopping = true;
        private int Ind_Upping;
        private int Ind_Downing;
        private int Ind_Stopping;

        public ServicesFragmentPersianaHome()
        {
            home = null;
        }

        public ServicesFragmentPersianaHome(ViviendaTable home)
        {
            this.home = home;
        }

        #region Creación de Fragmento
        /// <summary>
        /// The inflated menu holds the item that OnOptionsItemSelected routes to changeView; the
        /// menu is shown only because OnCreateView sets HasOptionsMenu.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.menu_fragment, menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.fragment_menu_ChangeView)
            {
                return changeView();
            }
            return base.OnOptionsItemSelected(item);
        }

        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                this.Dispose();
            }
            catch
            {
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                this.Inflater = inflater;
                this.Container = container;
                this.SavedInstanceState = savedInstanceState;
                base.HasOptionsMenu = true;

                // The stored code decides the layout; any value other than S3_AA after trimming is
                // treated as S3_AB and written back to Code_View in that trimmed form. A null from
                // GetActive throws on Trim and ends in the catch.
                Code_View = ViewsDatabase.GetDatabase().GetActive();

                if (Code_View.Trim() == "S3_AA")
                {
                    Code_View = "S3_AA";
                    view = Inflater.Inflate(Resource.Layout.servicios_fragment_essential_persiana_home, Container, false);
                }
                else
                {
                    Code_View = "S3_AB";
                    view = Inflater.Inflate(Resource.Layout.servicios_fragment_persiana_home, Container, false);
                }
                this.init(view);
                return view;
            }
            catch
            {
                // On failure no view is returned for this fragment.
                return null;
            }
        }
        /// <summary>
        /// Flips between S3_AA and S3_AB and stores the choice before the transaction, because the
        /// reattached fragment rebuilds its view from the stored value in OnCreateView rather than
        /// from Code_View. Returns true so the menu event counts as handled; on failure it shows
        /// error 791 using the activity captured in init.
        /// </summary>
        private bool changeView()
        {
            try
            {
                //Comprobamos la vista actual.
                //Intercambiamos la actual y la apuntamos a la nueva vista.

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

                // Detach followed by Attach in one transaction tears down and recreates this
                // fragment's view without replacing the fragment, which makes OnCreateView inflate
                // the newly chosen layout.
                FragmentTransaction fr = this.FragmentManager.BeginTransaction();
                fr.Detach(this);
                fr.Attach(this);
                fr.Commit();
                return true;
            }
            catch
            {
                Toast.MakeText(activity, clsErrorCode.getErrorMessage(791), ToastLength.Long).Show();
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Sends an up command only while Upping is set. The send happens before the limit check:
        /// with Ind_Upping starting at 0, presses one to six raise it to 6, and the seventh press
        /// still sends, then clears Upping. Later up presses do nothing until a stop or down press
        /// resets it. A failed send shows the linker's message and returns without touching any
        /// counter.
        /// </summary>
        void ControlUp_Click(object sender, System.EventArgs e)
        {
            // The connection state is refreshed first so that isConexion reflects the current
            // link; when there is no connection, error 755 is shown instead of sending.
            ComunicacionesClase.ComprobarComunicaciones();
            if (ComunicacionesClase.isConexion())
            {
                if (Upping)
                {
                    if (!LinkerPersianaHome.ControlUp_Click())
                    {
                        Toast.MakeText(this.Activity, LinkerPersianaHome.Error_Message, ToastLength.Long).Show();
                        return;
                    }
                    if(Ind_Upping > 5)
                    {
                        Upping = false;
                    }
                    Ind_Upping += 1;
                    Stopping = true;
                    Ind_Stopping = 0;
                    Downing = true;
                    Ind_Downing = 0;
                }
            }
            else
            {
                Toast.MakeText(this.Activity, clsErrorCode.getErrorMessage(755), ToastLength.Long).Show();
            }
        }
        /// <summary>
        /// Same scheme as ControlUp_Click for stop: up to seven consecutive stop sends, after which
        /// only an up or down press re-enables it.
        /// </summary>
        void ControlStop_Click(object sender, System.EventArgs e)
        {
            ComunicacionesClase.ComprobarComunicaciones();
            if (ComunicacionesClase.isConexion())
            {
                if (Stopping)
                {
                    if (!LinkerPersianaHome.ControlStop_Click())
                    {
                        Toast.MakeText(this.Activity, LinkerPersianaHome.Error_Message, ToastLength.Long).Show();
                        return;
                    }
                    if (Ind_Stopping > 5)
                    {
                        Stopping = false;
                    }
                    Ind_Stopping += 1;
                    Upping = true;
                    Ind_Upping = 0;
                    Downing = true;
                    Ind_Downing = 0;
                }
            }
            else
            {
                Toast.MakeText(this.Activity, clsErrorCode.getErrorMessage(755), ToastLength.Long).Show();
            }
        }
        /// <summary>
        /// Same scheme for down; a successful down send re-enables up and stop and resets their
        /// counters.
        /// </summary>
        void ControlDown_Click(object sender, System.EventArgs e)
        {
            ComunicacionesClase.ComprobarComunicaciones();
            if (ComunicacionesClase.isConexion())
            {
                if (Downing)
                {
                    if (!LinkerPersianaHome.ControlDown_Click())
                    {
                        Toast.MakeText(this.Activity, LinkerPersianaHome.Error_Message, ToastLength.Long).Show();
                        return;
                    }
                    if (Ind_Downing > 5)
                    {
                        Downing = false;
                    }
                    Ind_Downing += 1;
                    Upping = true;
                    Ind_Upping = 0;
                    Stopping = true;
                    Ind_Stopping = 0;
                }
            }
            else
            {
                Toast.MakeText(this.Activity, clsErrorCode.getErrorMessage(755), ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// activity is captured here for the error toast in changeView. When ControlDatabase has an
        /// entry for the current user id and home, the up button runs the down handler and the down
        /// button runs the up handler; the stop button is wired the same way in both cases.
        /// </summary>
        private void init(View view)
        {
            this.view = view;
            this.activity = Activity;
            
            ControlUp = view.FindViewById<AppCompatImageButton>(Resource.Id.btn_control_up);
            ControlStop = view.FindViewById<AppCompatImageButton>(Resource.Id.btn_control_stop);
            ControlDown = view.FindViewById<AppCompatImageButton>(Resource.Id.btn_control_down);
            

            //Esto es para invertir el control de subida y bajada.
            if (ControlDatabase.GetDatabase().Existe(Core.Environment.clsEnvironment.Id, Core.Environment.clsEnvironment.Home))
            {
                ControlUp.Click += ControlDown_Click;
                ControlDown.Click += ControlUp_Click;
            }
            else
            {
                ControlUp.Click += ControlUp_Click;
                ControlDown.Click += ControlDown_Click;
            }
            ControlStop.Click += ControlStop_Click;
            
        }

        /// <summary>
        /// Repeats the ControlDatabase check from init so that the handlers removed match the ones
        /// that were added. Each stage has its own try, so a throw while unsubscribing or disposing
        /// still lets the references be cleared; GC.Collect then runs. It is called from OnDestroy
        /// after base.OnDestroy.
        /// </summary>
        public void Dispose()
        {
            try
            {
                try
                {
                    if (ControlDatabase.GetDatabase().Existe(Core.Environment.clsEnvironment.Id, Core.Environment.clsEnvironment.Home))
                    {
                        ControlUp.Click -= ControlDown_Click;
                        ControlDown.Click -= ControlUp_Click;
                    }
                    else
                    {
                        ControlUp.Click -= ControlUp_Click;
                        ControlDown.Click -= ControlDown_Click;
                    }
                    ControlStop.Click -= ControlStop_Click;

                }
                catch
                {
                }
                try
                {
                    // Disposes the managed wrappers of the buttons and view and of the inflater
                    // and container kept from OnCreateView; a throw from one of these calls skips
                    // the rest of this block.
                    ControlUp.Dispose();
                    ControlStop.Dispose();
                    ControlDown.Dispose();
                    view.Dispose();
                    Inflater.Dispose();
                    Container.Dispose();

                }
                catch
                {
                }
                try
                {
                    ControlStop = null;
                    ControlDown = null;
                    ControlUp = null;
                    view = null;

                    Inflater = null;
                    Container = null;
                }
                catch
                {
                }
                GC.Collect();
            }
            catch
            {
            }
        }
    }
}
