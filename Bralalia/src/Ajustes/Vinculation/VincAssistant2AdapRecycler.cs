using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Modelo.Wifi;

namespace Bralalia.Ajustes.Vinculation
{
    /// <summary>
    /// Wi-Fi networks of the home in linking step 2. The row picked last is shown highlighted.
    /// </summary>
    public class VincAssistant2AdapRecycler : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;

        private List<WifiTable> Wifis_List;
        private Activity activity;
        private int Selected = -1;

        public VincAssistant2AdapRecycler(List<WifiTable> wifis_list, Activity activity)
        {
            Wifis_List = wifis_list;
            this.activity = activity;
        }

        public override int ItemCount
        {
            get { return Wifis_List.Count; }
        }

        public WifiTable GetItem(int position)
        {
            return Wifis_List[position];
        }

        public void UpdateList(List<WifiTable> wifis_list, int selected)
        {
            Wifis_List = wifis_list;
            Selected = selected;
            NotifyDataSetChanged();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = activity.LayoutInflater.Inflate(Resource.Layout.vincassistant2_item_recycler, parent, false);
            return new VincAssistant2ViewHolder(itemView, OnClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            VincAssistant2ViewHolder vh = holder as VincAssistant2ViewHolder;
            vh.Ssid.Text = Wifis_List[position].SSID;
            if (position == Selected)
            {
                vh.ItemView.SetBackgroundColor(Color.Gray);
                vh.Ssid.SetTextColor(Color.White);
            }
            else
            {
                vh.ItemView.SetBackgroundColor(Color.White);
                vh.Ssid.SetTextColor(Color.Black);
            }
        }

        void OnClick(int position)
        {
            ItemClick?.Invoke(this, position);
        }
    }

    public class VincAssistant2ViewHolder : RecyclerView.ViewHolder
    {
        public TextView Ssid { get; private set; }

        public VincAssistant2ViewHolder(View itemView, Action<int> listener) : base(itemView)
        {
            Ssid = itemView.FindViewById<TextView>(Resource.Id.txtSsidVinculation);
            itemView.Click += (sender, e) => listener(AdapterPosition);
        }
    }
}
