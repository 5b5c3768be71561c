/*
 * Renders each HabitacionTable row into the item layout, reusing the recycled view that ListView
 * hands back or inflating a new one when there is none. GetItem supplies the row from
 * ArrayAdapter's own list. The title and description come from the row, and the home name is
 * looked up in ViviendaDatabase by Id_Home.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Interop;
using Java.Lang;
using Bralalia;
using Modelo.Habitaciones;
using Modelo.Viviendas;
using static Android.Views.ViewGroup;
using static Android.Widget.AdapterView;

namespace BralaLia.Alarmas.Utils
{
    public class AlarmasConfiguracionHabitacionesListAdapter : ArrayAdapter<HabitacionTable>
    {
        /// <summary>
        /// The hosting activity, kept so GetView can use its LayoutInflater.
        /// </summary>
        Activity ctx;

        public AlarmasConfiguracionHabitacionesListAdapter(Activity context)
            : base(context, Resource.Layout.AlarmasConfiguracionHabitacionesItemDetailsLayout)
        {
            this.ctx = context;
        }

        public override View GetView(int position, View view, ViewGroup parent)
        {
            if (view == null)
            {
                // attachToRoot is false so the parent's layout params apply while ListView itself
                // adds the row.
                view = ctx.LayoutInflater.Inflate(Resource.Layout.AlarmasConfiguracionHabitacionesItemDetailsLayout, parent, false);
            }
            HabitacionTable habitacionActual = GetItem(position);
            InicializarCamposDeTexto(view, habitacionActual, position);
            return view;
        }

        void InicializarCamposDeTexto(View view, HabitacionTable actual, int position)
        {
            TextView txtTitle = view.FindViewById<TextView>(Resource.Id.txtTitle);
            txtTitle.Text = actual.Name;

            TextView txtHab = view.FindViewById<TextView>(Resource.Id.txtHab);
            // One database lookup is made by Id_Home every time a row is drawn, including when a
            // recycled view is rebound.
            txtHab.Text = ViviendaDatabase.GetDatabase().Get(actual.Id_Home).Name;

            TextView txtHabDescription = view.FindViewById<TextView>(Resource.Id.txtHabDescription);
            txtHabDescription.Text = actual.Description;

            CheckBox checkBox = view.FindViewById<CheckBox>(Resource.Id.checkBox);
        }
    }
}
