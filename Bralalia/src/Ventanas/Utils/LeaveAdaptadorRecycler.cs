using System;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Modelo.Associates;

namespace Bralalia.Ventanas.Utils
{
    /// <summary>
    /// List of the users associated to the home; a click on a row asks to remove that associate.
    /// </summary>
    public class LeaveAdaptadorRecycler : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;

        private List<AssociateTable> lista_asociados;

        public LeaveAdaptadorRecycler(List<AssociateTable> lista_asociados)
        {
            this.lista_asociados = lista_asociados;
        }

        public override int ItemCount
        {
            get { return lista_asociados.Count; }
        }

        public AssociateTable GetItem(int position)
        {
            return lista_asociados[position];
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.leave_item_recycler, parent, false);
            return new LeaveViewHolder(itemView, OnClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            LeaveViewHolder vh = holder as LeaveViewHolder;
            vh.Usuario.Text = lista_asociados[position].User;
        }

        void OnClick(int position)
        {
            ItemClick?.Invoke(this, position);
        }
    }

    public class LeaveViewHolder : RecyclerView.ViewHolder
    {
        public TextView Usuario { get; private set; }

        public LeaveViewHolder(View itemView, Action<int> listener) : base(itemView)
        {
            Usuario = itemView.FindViewById<TextView>(Resource.Id.txtUsuarioAsociado);
            itemView.Click += (sender, e) => listener(AdapterPosition);
        }
    }
}
