/*
 * List adapter for DrawerTable rows. Each row inflates lista_custom_drawer when no view is
 * supplied, shows the item's text and picks one of its two icons from the item's Actived value.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Modelo.Drawer;
using System.Collections.Generic;

namespace Bralalia.Principal.Utils
{
    public class DrawerListAdapter : ArrayAdapter<DrawerTable>
    {
        private Activity ctx;
        public DrawerListAdapter(Activity context, List<DrawerTable> lista_drawer) : base(context, Resource.Layout.lista_custom_drawer, lista_drawer)
        {
            ctx = context;
        }

        public override View GetView(int position, View view, ViewGroup parent)
        {
            // Supplied views are reused, and InicializarComponentes resets both the text and the
            // icon on every call, so no stale values remain.
            if (view == null) { view = ctx.LayoutInflater.Inflate(Resource.Layout.lista_custom_drawer, parent, false); }
            var row = GetItem(position);
            InicializarComponentes(view, row, position);
            return view;
        }

        private void InicializarComponentes(View view, DrawerTable actual, int position)
        {
            TextView texto = view.FindViewById<TextView>(Resource.Id.nombre);
            texto.Text = actual.Texto;

            ImageView imagen = view.FindViewById<AppCompatImageView>(Resource.Id.ic_menu_item);
            // An Actived value of 0 shows IdResourceIcon. Any other value, not only 1, shows
            // IdResourceIconOff.
            if (actual.Actived == 0) { imagen.SetImageResource(actual.IdResourceIcon); } else { imagen.SetImageResource(actual.IdResourceIconOff); }
        }
    }
}
