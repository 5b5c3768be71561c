/*
 * Offers open, close and stop buttons that send commands through LinkerWindowActionHome after a
 * connectivity check, with a toast confirming each accepted action. init binds the buttons and
 * swaps the open and close handlers when ControlDatabase has an entry for clsEnvironment.Id and
 * clsEnvironment.Home. Each action keeps a flag and a counter: after repeated presses of one
 * button, it shows a disconnect toast and ignores that button until another one succeeds. Stop
 * sends close or open depending on LinkerWindowActionHome.Static_State.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Bralalia.Comunicaciones;
using Bralalia.Linkers.Home;
using Core.Environment;
using Core.Errors;
using Modelo.Control_Configuration;
using Modelo.Viviendas;
using System;

namespace Bralalia.Services.Home
{
    public class ServicesFragmentWindowActionHome : AndroidX.Fragment.App.Fragment
    {
        // Components

        public ImageButton
            BtnOpenOscilo
            , BtnCloseOscilo
            , BtnStopOscilo;


        //Model
        public ViviendaTable home;

        //Android

        public View view;
        public Activity activity;


        //Local

        private bool
            Closing = true
            , Opening = true
            , Stopping = true;

        /// <summary>
        /// These count the successful sends of each action since another action last succeeded.
        /// </summary>
        private int
            Ind_Closing
            , Ind_Opening
            , Ind_Stopping;

        public ServicesFragmentWindowActionHome()
        {
            this.home = null;
        }

        public ServicesFragmentWindowActionHome(ViviendaTable home)
        {
            this.home = home;
        }

        public override View
        OnCreateView(LayoutInflater inflater
            , ViewGroup container
            , Bundle savedInstanceState)
        {
            // If inflate or init fails, the catch returns null and the fragment shows no view.
            try
            {

                view = inflater.Inflate(Resource.Layout
                                            .S17_Oscilobatiente
                                            , container
                                            , false);

                this.init(view);

                this.HasOptionsMenu = true;

                return view;

            }
            catch { return null; }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            this.Dispose();
        }

        private void ControlOpen_Click(object sender, EventArgs e)
        {
            // Verificar Si el Dispositivo esta conectado a un WIFI
            // Verifica si hay wifi y vpn
            ComunicacionesClase.ComprobarComunicaciones();

            // Si esta conectado a un WIFI permitir Grabar
            if (ComunicacionesClase.isConexion())
            {

                // Once Opening is false, an open press is ignored without any message.
                if (Opening)
                {
                    if (!LinkerWindowActionHome.ControlOpen_Click())
                    {
                        Toast.MakeText(Activity, LinkerWindowActionHome.Error_Message, ToastLength.Short).Show();
                        return;
                    }

                    // The confirmation appears only after the linker reports success.
                    Toast.MakeText(this.activity, Resources.GetString(Resource.String.WindowActionToastActionOpen), ToastLength.Short).Show();


                    // The check happens before the increment. Presses one to six see counts 0–5.
                    // The seventh sees 6, is still sent, shows the disconnect toast and clears
                    // Opening, so the eighth does nothing until a close or stop succeeds.
                    if (Ind_Opening > 5)
                    {
                        Opening = false;
                        Toast.MakeText(this.activity, Resources.GetString(Resource.String.WindowActionToastDisconnect), ToastLength.Short).Show();


                    }
                    Ind_Opening++;
                    Closing = true;
                    Ind_Closing = 0;
                    Stopping = true;
                    Ind_Stopping = 0;
                    return;
                }
            }
            else
            {
                // Si no esta conectado a un WIFI Avisar que debe de conectarse
                Toast.MakeText(Activity, clsErrorCode.getErrorMessage(755), ToastLength.Short).Show();
            }

        }

        private void ControlClose_Click(object sender, EventArgs e)
        {
            // Verificar Si el Dispositivo esta conectado a un WIFI
            // Verifica si hay wifi y vpn
            ComunicacionesClase.ComprobarComunicaciones();

            // Si esta conectado a un WIFI permitir Grabar
            if (ComunicacionesClase.isConexion())
            {
                // Mirrors ControlOpen_Click: a failed send shows the linker's message and changes
                // no counters, and a successful one resets open and stop.
                if (Closing)
                {
                    if (!LinkerWindowActionHome.ControlClose_Click())
                    {
                        Toast.MakeText(Activity, LinkerWindowActionHome.Error_Message, ToastLength.Short).Show();
                        return;
                    }

                    Toast.MakeText(this.activity, Resources.GetString(Resource.String.WindowActionToastActionClose), ToastLength.Short).Show();

                    if (Ind_Closing > 5)
                    {

                        Closing = false;
                        Toast.MakeText(this.activity, Resources.GetString(Resource.String.WindowActionToastDisconnect), ToastLength.Short).Show();
                    }

                    Ind_Closing++;
                    Opening = true;
                    Ind_Opening = 0;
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

        /// <summary>
        /// Unlike open and close, this shows nothing when there is no connection.
        /// </summary>
        public void ControlStop_Click(object sender, EventArgs e)
        {
            // Verificar Si el Dispositivo esta conectado a un WIFI
            // Verifica si hay wifi y vpn
            ComunicacionesClase.ComprobarComunicaciones();

            // Si esta conectado a un WIFI permitir Grabar
            if (ComunicacionesClase.isConexion())
            {

                Boolean cambio = false;
                if (Stopping)
                {
                    // A Static_State of 1 sends the close command, and any other value sends open.
                    // The confirmation, flags and counters change only when that send succeeds; a
                    // failure just shows the linker's message.
                    if (LinkerWindowActionHome.Static_State == 1)
                    {
                        if (!LinkerWindowActionHome.ControlClose_Click())
                        {
                            Toast.MakeText(activity, LinkerWindowActionHome.Error_Message, ToastLength.Short).Show();
                        }
                        else
                        {
                            cambio = true;
                        }
                    }
                    else
                    {
                        if (!LinkerWindowActionHome.ControlOpen_Click())
                        {
                            Toast.MakeText(activity, LinkerWindowActionHome.Error_Message, ToastLength.Short).Show();
                        }
                        else
                        {
                            cambio = true;
                        }
                    }

                    if (cambio)
                    {
                        Toast.MakeText(this.activity, Resources.GetString(Resource.String.WindowActionToastActionStop), ToastLength.Short).Show();

                        // Uses the same counting as open and close: the seventh consecutive
                        // successful stop shows the disconnect toast and clears Stopping.
                        if (Ind_Stopping > 5)
                        {
                            Stopping = false;
                            Toast.MakeText(this.activity, Resources.GetString(Resource.String.WindowActionToastDisconnect), ToastLength.Short).Show();

                        }

                        Ind_Stopping++;
                        Opening = true;
                        Ind_Opening = 0;
                        Closing = true;
                        Ind_Closing = 0;
                    }



                }
            }
        }


        private void init(View view)
        {
            this.view = view;

            // Activity
            activity = this.Activity;

            // Views

            this.BtnOpenOscilo = this.view
                                    .FindViewById<ImageButton>(Resource.Id
                                                                    .open_oscilo);


            this.BtnCloseOscilo = this.view
                                    .FindViewById<ImageButton>(Resource.Id
                                                                    .close_oscilo);


            this.BtnStopOscilo = this.view
                                    .FindViewById<ImageButton>(Resource.Id
                                                                    .stop_oscilo);


            // With an entry for clsEnvironment.Id and clsEnvironment.Home, the open button sends
            // close and the close button sends open; stop is unaffected.
            if (ControlDatabase.GetDatabase().Existe(clsEnvironment.Id, clsEnvironment.Home))
            {
                this.BtnOpenOscilo.Click += new EventHandler(this.ControlClose_Click);
                this.BtnCloseOscilo.Click += new EventHandler(this.ControlOpen_Click);
            }
            else
            {
                this.BtnOpenOscilo.Click += new EventHandler(this.ControlOpen_Click);
                this.BtnCloseOscilo.Click += new EventHandler(this.ControlClose_Click);
            }


            this.BtnStopOscilo.Click += new EventHandler(this.ControlStop_Click);

        }

        /// <summary>
        /// Repeats the same ControlDatabase query so it removes the handler pairing that init
        /// added. Each stage has its own try block, so a failure while unsubscribing or disposing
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
                        this.BtnOpenOscilo.Click -= new EventHandler(this.ControlClose_Click);
                        this.BtnCloseOscilo.Click -= new EventHandler(this.ControlOpen_Click);
                    }
                    else
                    {
                        this.BtnOpenOscilo.Click -= new EventHandler(this.ControlOpen_Click);
                        this.BtnCloseOscilo.Click -= new EventHandler(this.ControlClose_Click);
                    }


                    this.BtnStopOscilo.Click -= new EventHandler(this.ControlStop_Click);
                }
                catch { }




                try
                {
                    this.BtnOpenOscilo.Dispose();
                    this.BtnCloseOscilo.Dispose();
                    this.BtnStopOscilo.Dispose();
                    this.view.Dispose();
                }
                catch { }

                try
                {
                    this.BtnOpenOscilo = null;
                    this.BtnCloseOscilo = null;
                    this.BtnStopOscilo = null;
                    this.view = null;
                }
                catch { }

                GC.Collect();

            }
            catch { }
        }

    }
}
