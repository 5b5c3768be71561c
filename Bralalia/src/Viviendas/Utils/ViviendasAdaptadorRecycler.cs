using System;
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Modelo.Viviendas;

namespace Bralalia.Viviendas.Utils
{
    /// <summary>
    /// Card list of the user's homes: name and description of each ViviendaTable.
    /// </summary>
    public class ViviendasAdaptadorRecycler : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;
        public event EventHandler<int> ItemLongClick;

        private List<ViviendaTable> lista_viviendas;
        private Activity activity;

        public ViviendasAdaptadorRecycler(List<ViviendaTable> lista_viviendas, Activity activity)
        {
            this.lista_viviendas = lista_viviendas;
            this.activity = activity;
        }

        public override int ItemCount
        {
            get { return lista_viviendas.Count; }
        }

        public ViviendaTable GetItem(int position)
        {
            return lista_viviendas[position];
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = activity.LayoutInflater.Inflate(Resource.Layout.viviendas_item_recycler, parent, false);
            return new ViviendasViewHolder(itemView, OnClick, OnLongClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ViviendasViewHolder vh = holder as ViviendasViewHolder;
            ViviendaTable vivienda = lista_viviendas[position];
            vh.Nombre.Text = vivienda.Name;
            vh.Descripcion.Text = vivienda.Description;
        }

        void OnClick(int position)
        {
            ItemClick?.Invoke(this, position);
        }

        void OnLongClick(int position)
        {
            ItemLongClick?.Invoke(this, position);
        }
    }

    public class ViviendasViewHolder : RecyclerView.ViewHolder
    {
        public TextView Nombre { get; private set; }
        public TextView Descripcion { get; private set; }

        public ViviendasViewHolder(View itemView, Action<int> listener, Action<int> longListener) : base(itemView)
        {
            Nombre = itemView.FindViewById<TextView>(Resource.Id.txtNombreVivienda);
            Descripcion = itemView.FindViewById<TextView>(Resource.Id.txtDescripcionVivienda);
            itemView.Click += (sender, e) => listener(AdapterPosition);
            itemView.LongClick += (sender, e) => longListener(AdapterPosition);
        }
    }
}
