using System;
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Modelo.Habitaciones;

namespace Bralalia.Habitaciones.Utils
{
    /// <summary>
    /// Card list of the rooms of one home. UpdateList is called by the edit services from their
    /// worker thread, so the redraw is posted to the UI thread.
    /// </summary>
    public class HabitacionesAdaptadorRecycler : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;
        public event EventHandler<int> ItemLongClick;

        private List<HabitacionTable> lista_habitaciones;
        private Activity activity;

        public HabitacionesAdaptadorRecycler(List<HabitacionTable> lista_habitaciones, Activity activity)
        {
            this.lista_habitaciones = lista_habitaciones;
            this.activity = activity;
        }

        public override int ItemCount
        {
            get { return lista_habitaciones.Count; }
        }

        public HabitacionTable GetItem(int position)
        {
            return lista_habitaciones[position];
        }

        public void UpdateList(List<HabitacionTable> lista_habitaciones)
        {
            activity.RunOnUiThread(() =>
            {
                this.lista_habitaciones = lista_habitaciones;
                NotifyDataSetChanged();
            });
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = activity.LayoutInflater.Inflate(Resource.Layout.habitaciones_item_recycler, parent, false);
            return new HabitacionesViewHolder(itemView, OnClick, OnLongClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            HabitacionesViewHolder vh = holder as HabitacionesViewHolder;
            HabitacionTable habitacion = lista_habitaciones[position];
            vh.Nombre.Text = habitacion.Name;
            vh.Descripcion.Text = habitacion.Description;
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

    public class HabitacionesViewHolder : RecyclerView.ViewHolder
    {
        public TextView Nombre { get; private set; }
        public TextView Descripcion { get; private set; }

        public HabitacionesViewHolder(View itemView, Action<int> listener, Action<int> longListener) : base(itemView)
        {
            Nombre = itemView.FindViewById<TextView>(Resource.Id.txtNombreHabitacion);
            Descripcion = itemView.FindViewById<TextView>(Resource.Id.txtDescripcionHabitacion);
            itemView.Click += (sender, e) => listener(AdapterPosition);
            itemView.LongClick += (sender, e) => longListener(AdapterPosition);
        }
    }
}
