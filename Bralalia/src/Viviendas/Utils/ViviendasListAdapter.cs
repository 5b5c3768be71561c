using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using Modelo.Viviendas;

namespace Bralalia.Viviendas.Utils
{
    /// <summary>
    /// ListView adapter of the homes: each row shows the ViviendaTable's name and description.
    /// </summary>
    public class ViviendasListAdapter : ArrayAdapter<ViviendaTable>
    {
        private Activity ctx;

        public ViviendasListAdapter(Activity context, List<ViviendaTable> lista_viviendas) : base(context, Resource.Layout.viviendas_item_recycler, lista_viviendas)
        {
            ctx = context;
        }

        public override View GetView(int position, View view, ViewGroup parent)
        {
            if (view == null) { view = ctx.LayoutInflater.Inflate(Resource.Layout.viviendas_item_recycler, parent, false); }
            ViviendaTable vivienda = GetItem(position);
            view.FindViewById<TextView>(Resource.Id.txtNombreVivienda).Text = vivienda.Name;
            view.FindViewById<TextView>(Resource.Id.txtDescripcionVivienda).Text = vivienda.Description;
            return view;
        }
    }
}
