/*
 * Provides up, stop and down buttons that send commands through LinkerPersianaHome after a
 * connectivity check. The buttons sit inside one of two layouts, chosen by the active view code
 * stored in ViewsDatabase. OnCreateView reads that code and inflates the matching layout, and init
 * binds the buttons, swapping the up and down handlers when ControlDatabase has an entry for
 * clsEnvironment.Id and clsEnvironment.Home. The options menu item toggles the stored code and
 * re-attaches the fragment so the other layout is built. Each direction keeps a flag and a press
 * counter that stop it after repeated presses until another button is used.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Bralalia.Linkers.Home;
using Core.Environment;
using Core.Errors;
using Modelo.Control_Configuration;
using Modelo.Viviendas;
using Modelo.Views;
using System;

namespace Bralalia.Services.Home.Compact.Persiana
{
    public class ServicesFragmentPersianaHome : AndroidX.Fragment.App.Fragment
    {
        // Components

        public AppCompatImageButton
            ControlUp
            , ControlStop
            , ControlDown;


        //Model
        public ViviendaTable home;

        //Android

        public View view;
        public Activity activity;
        /// <summary>
        /// Inflater, Container and SavedInstanceState are kept from OnCreateView; Dispose releases
        /// the first two.
        /// </summary>
        private LayoutInflater Inflater;
        private ViewGroup Container;
        private Bundle SavedInstanceState;
        /// <summary>
        /// Holds exactly "S3_AA" or "S3_AB" once OnCreateView has run; any other stored code is
        /// treated as "S3_AB".
        /// </summary>
        public string Code_View;

        //Local
        
        private bool
            Upping = true
            , Downing = true
            , Stopping = true;

        /// <summary>
        /// These count the successful sends in each direction since another button was last
        /// pressed.
        /// </summary>
        private int
            Ind_Upping
            , Ind_Downing
            , Ind_Stopping;

        public ServicesFragmentPersianaHome()
        {
            this.home = null;
        }

        public ServicesFragmentPersianaHome(ViviendaTable home)
        {
            this.home = home;
        }

        

        /// <summary>
        /// The menu only appears because OnCreateView sets HasOptionsMenu.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Inflate the menu; this adds items to the action bar if it is present.
            inflater.Inflate(Resource.Menu.main_tools_bralalia, menu);
        }

        /// <summary>
        /// For the view toggle item, this returns changeView's result, so a failed toggle reports
        /// the item as unhandled.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.Config_View_Control)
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
            catch { }

        }


        public override View
        OnCreateView(LayoutInflater inflater
            , ViewGroup container
            , Bundle savedInstanceState)
        {
            // On failure, such as a null GetActive result, the base implementation's view is
            // returned.
            try
            {
                Inflater = inflater;
                Container = container;
                SavedInstanceState = savedInstanceState;

                this.HasOptionsMenu = true;
                
                Code_View = ViewsDatabase.GetDatabase().GetActive();
                // Trim lets a stored code with surrounding spaces still match, and Code_View is
                // then rewritten to the exact code.
                if (Code_View.Trim() == "S3_AA") {
                    Code_View = "S3_AA";
                    view = Inflater.Inflate(Resource.Layout
                                                    .S17_CompactColorTactilDomitico
                                                , Container
                                                , false);
                } else {
                    Code_View = "S3_AB";
                    view = Inflater.Inflate(Resource.Layout
                                                    .S17_CompactColorTactilLine
                                                , Container
                                                , false);
                }
                this.init(view);
                
                return view;
            }
            catch { return base.OnCreateView(inflater, container, savedInstanceState); }
        }

        /// <summary>
        /// Writes the other code to ViewsDatabase before the transaction, because OnCreateView
        /// reads the stored code, not Code_View. Detaching and attaching in one transaction
        /// rebuilds this fragment's view, so the other layout is inflated and init binds fresh
        /// buttons. Any exception shows error 791 and returns false.
        /// </summary>
        private bool changeView() {
            try {
                if (Code_View.Trim() == "S3_AA") {
                    Code_View = "S3_AB";
                    ViewsDatabase.GetDatabase().SetActive(Code_View);
                } else {
                    Code_View = "S3_AA";
                    ViewsDatabase.GetDatabase().SetActive(Code_View);
                }

                AndroidX.Fragment.App.FragmentTransaction ft = this.FragmentManager.BeginTransaction();
                ft.Detach(this);
                ft.Attach(this);
                ft.Commit();

                return true;
            }
            catch {
                Toast.MakeText(this.activity, clsErrorCode.getErrorMessage(791), ToastLength.Short).Show();
                return false;
            }
        }

        private void ControlUp_Click(object sender, EventArgs e)
        {
            // Verificar Si el Dispositivo esta conectado a un WIFI
            // Verifica si hay wifi y vpn
            Comunicaciones.ComunicacionesClase.ComprobarComunicaciones();

            // Si esta conectado a un WIFI permitir Grabar
            if (Comunicaciones.ComunicacionesClase.isConexion())
            {
                


                // Once Upping is false, an up press is ignored without any message.
                if ( Upping )
                {
                    // A failed send shows the linker's message and leaves every flag and counter
                    // unchanged.
                    if ( !LinkerPersianaHome.ControlUp_Click() )
                    {
                        Toast.MakeText( Activity , LinkerPersianaHome.Error_Message , ToastLength.Short ).Show();
                        return;
                    }


                    // The check happens before the increment. Presses one to six see counts 0–5.
                    // The seventh sees 6, is still sent, and clears Upping, so the eighth does
                    // nothing until stop or down resets it.
                    if ( Ind_Upping > 5 )
                    {
                        Upping = false;
                    }
                    Ind_Upping++;
                    // Any successful up press re-enables stop and down and restarts their counts.
                    Stopping = true;
                    Ind_Stopping = 0;
                    Downing = true;
                    Ind_Downing = 0;
                    return;
                }
                
            }
            else
            {
                // Shown when the connectivity check fails; no command is sent.
                Toast.MakeText(Activity, clsErrorCode.getErrorMessage(755), ToastLength.Short).Show();
            }

        }

        /// <summary>
        /// Follows the same counting pattern as ControlUp_Click; a successful stop re-enables up
        /// and down and restarts their counts.
        /// </summary>
        private void ControlStop_Click(object sender, EventArgs e)
        {
            // Verificar Si el Dispositivo esta conectado a un WIFI
            // Verifica si hay wifi y vpn
            Comunicaciones.ComunicacionesClase.ComprobarComunicaciones();

            // Si esta conectado a un WIFI permitir Grabar
            if (Comunicaciones.ComunicacionesClase.isConexion())
            {


                if (Stopping)
                {
                    if (!LinkerPersianaHome.ControlStop_Click())
                    {
                        Toast.MakeText(Activity, LinkerPersianaHome.Error_Message, ToastLength.Short).Show();
                        return;
                    }


                    if ( Ind_Stopping > 5 )
                    {
                        Stopping = false;
                    }
                    Ind_Stopping++;
                    Upping = true;
                    Ind_Upping = 0;
                    Downing = true;
                    Ind_Downing = 0;
                    return;
                }
                
            }
            else
            {
                Toast.MakeText(Activity, clsErrorCode.getErrorMessage(755), ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Follows the same counting pattern; a successful down press re-enables up and stop and
        /// restarts their counts.
        /// </summary>
        private void ControlDown_Click(object sender, EventArgs e)
        {
            // Verificar Si el Dispositivo esta conectado a un WIFI
            // Verifica si hay wifi y vpn
            Comunicaciones.ComunicacionesClase.ComprobarComunicaciones();

            // Si esta conectado a un WIFI permitir Grabar
            if (Comunicaciones.ComunicacionesClase.isConexion())
            {


                if (Downing)
                {
                    if (!LinkerPersianaHome.ControlDown_Click())
                    {
                        Toast.MakeText(Activity, LinkerPersianaHome.Error_Message, ToastLength.Short).Show();
                        return;
                    }


                    if ( Ind_Downing > 5 )
                    {
                        Downing = false;
                    }
                    Ind_Downing++;
                    Upping = true;
                    Ind_Upping = 0;
                    Stopping = true;
                    Ind_Stopping = 0;
                    return;
                }

            }
            else
            {
                Toast.MakeText(Activity, clsErrorCode.getErrorMessage(755), ToastLength.Short).Show();
            }
        }


        private void init(View view)
        {
            this.view = view;

            // Activity
            activity = this.Activity;

            // Views


            ControlUp = view.FindViewById<AppCompatImageButton>(Resource.Id.control_up);
            ControlStop = view.FindViewById<AppCompatImageButton>(Resource.Id.control_stop);
            ControlDown = view.FindViewById<AppCompatImageButton>(Resource.Id.control_down);
            // With an entry for clsEnvironment.Id and clsEnvironment.Home, the up button sends
            // down commands and the down button sends up commands; stop is unaffected.
            if (ControlDatabase.GetDatabase().Existe(clsEnvironment.Id, clsEnvironment.Home))
            {
                this.ControlUp.Click += new EventHandler(this.ControlDown_Click);
                this.ControlDown.Click += new EventHandler(this.ControlUp_Click);
            }
            else
            {
                this.ControlUp.Click += new EventHandler(this.ControlUp_Click);
                this.ControlDown.Click += new EventHandler(this.ControlDown_Click);
            }

            this.ControlStop.Click +=
                new EventHandler(this.ControlStop_Click);

        }

        /// <summary>
        /// Repeats the ControlDatabase query so it removes the same handler pairing that init
        /// added. Removal by a new EventHandler works because delegates compare equal by target and
        /// method. Each stage has its own try block, so a failure while unsubscribing or disposing
        /// doesn't skip nulling the fields.
        /// </summary>
        public void Dispose()
        {
            try
            {
                try
                {
                    if (ControlDatabase.GetDatabase().Existe(clsEnvironment.Id, clsEnvironment.Home))
                    {
                        this.ControlUp.Click -= new EventHandler(this.ControlDown_Click);
                        this.ControlDown.Click -= new EventHandler(this.ControlUp_Click);
                    }
                    else
                    {
                        this.ControlUp.Click -= new EventHandler(this.ControlUp_Click);
                        this.ControlDown.Click -= new EventHandler(this.ControlDown_Click);
                    }

                    this.ControlStop.Click -=
                        new EventHandler(this.ControlStop_Click);
                }
                catch { }




                try
                {
                    this.ControlUp.Dispose();
                    this.ControlStop.Dispose();
                    this.ControlDown.Dispose();
                    this.view.Dispose();
                    this.Inflater.Dispose();
                    this.Container.Dispose();
                }
                catch { }

                try
                {
                    this.ControlStop = null;
                    this.ControlDown = null;
                    this.ControlUp = null;
                    this.view = null;
                    this.Inflater = null;
                    this.Container = null;
                }
                catch { }

                GC.Collect();

            }
            catch { }
        }

    }
}
