/*
 * Binds a list of strings, such as device addresses, into rows of list_esp32_window. Each string
 * goes into the row's lblratio text view, and an existing row view is reused when Android passes
 * one in.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Core.Communications.Vinculation;
using SQLite;
using Button = Android.Widget.Button;

namespace Bralalia.Ajustes.Vinculation
{
    class VincAssistant4ApEsp32ListAdapter : ArrayAdapter<string>
    {

        public TextView TVDeviceIp;
        public Activity ctx;

        /// <summary>
        /// Keeps the activity so GetView can inflate rows with its LayoutInflater.
        /// </summary>
        public VincAssistant4ApEsp32ListAdapter(Activity context, List<string> lista_Devices) : base(context, Resource.Layout.list_esp32_window, lista_Devices)
        {
            ctx = context;
        }

        public override View GetView(int position, View view, ViewGroup parent)
        {
            // A new row is inflated only when no view is passed in for reuse.
            if (view == null)
            {
                view = ctx.LayoutInflater.Inflate(Resource.Layout.list_esp32_window, parent, false);
            }

            string item = GetItem(position);
            InicializarComponentes(view, item, position);

            return view;
        }

        private void InicializarComponentes(View view, string ipActual, int position)
        {
            try
            {
                // The field is overwritten for each row, so it refers to whichever row was bound
                // last.
                TVDeviceIp = view.FindViewById<TextView>(Resource.Id.lblratio);
                TVDeviceIp.Text = ipActual;

            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }
        }

    }
}
