using System;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using CyviZa.OAuth2.Get_Connections;

namespace Bralalia.Integration.Utils
{
    /// <summary>
    /// List of the OAuth2 connections of the home: one row per connection name.
    /// </summary>
    public class ConnectionAdaptadorRecycler : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;

        private Connection[] ConnectionData;

        public ConnectionAdaptadorRecycler(Connection[] connectionData)
        {
            ConnectionData = connectionData;
        }

        public override int ItemCount
        {
            get { return ConnectionData.Length; }
        }

        public Connection GetItem(int position)
        {
            return ConnectionData[position];
        }

        public void UpdateList(Connection[] connectionData)
        {
            ConnectionData = connectionData;
            NotifyDataSetChanged();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.connection_item_recycler, parent, false);
            return new ConnectionViewHolder(itemView, OnClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ConnectionViewHolder vh = holder as ConnectionViewHolder;
            vh.Nombre.Text = ConnectionData[position].Connection_Name;
        }

        void OnClick(int position)
        {
            ItemClick?.Invoke(this, position);
        }
    }

    public class ConnectionViewHolder : RecyclerView.ViewHolder
    {
        public TextView Nombre { get; private set; }

        public ConnectionViewHolder(View itemView, Action<int> listener) : base(itemView)
        {
            Nombre = itemView.FindViewById<TextView>(Resource.Id.txtConnectionName);
            itemView.Click += (sender, e) => listener(AdapterPosition);
        }
    }
}
