using System;
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Modelo.Ventanas;

namespace Bralalia.Ventanas.Utils
{
    /// <summary>
    /// Card list of the windows of the active home: name and description of each VentanaTable.
    /// </summary>
    public class VentanasAdaptadorRecycler : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;
        public event EventHandler<int> ItemLongClick;

        private List<VentanaTable> lista_ventanas;
        private Activity activity;

        public VentanasAdaptadorRecycler(List<VentanaTable> lista_ventanas, Activity activity)
        {
            this.lista_ventanas = lista_ventanas;
            this.activity = activity;
        }

        public override int ItemCount
        {
            get { return lista_ventanas.Count; }
        }

        public VentanaTable GetItem(int position)
        {
            return lista_ventanas[position];
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = activity.LayoutInflater.Inflate(Resource.Layout.ventanas_item_recycler, parent, false);
            return new VentanasViewHolder(itemView, OnClick, OnLongClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            VentanasViewHolder vh = holder as VentanasViewHolder;
            VentanaTable ventana = lista_ventanas[position];
            vh.Nombre.Text = ventana.Name;
            vh.Descripcion.Text = ventana.Description;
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

    public class VentanasViewHolder : RecyclerView.ViewHolder
    {
        public TextView Nombre { get; private set; }
        public TextView Descripcion { get; private set; }

        public VentanasViewHolder(View itemView, Action<int> listener, Action<int> longListener) : base(itemView)
        {
            Nombre = itemView.FindViewById<TextView>(Resource.Id.txtItemVentana);
            Descripcion = itemView.FindViewById<TextView>(Resource.Id.txtItemVentanaDescripcion);
            itemView.Click += (sender, e) => listener(AdapterPosition);
            itemView.LongClick += (sender, e) => longListener(AdapterPosition);
        }
    }
}
