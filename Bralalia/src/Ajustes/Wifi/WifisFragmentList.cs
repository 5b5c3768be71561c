using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Core.Environment;
using Modelo.Wifi;

namespace Bralalia.Ajustes.Wifi
{
    /// <summary>
    /// Saved Wi-Fi networks of the active home. A click opens the edit screen of the network; the
    /// add button starts the Wi-Fi assistant, forwarding the "vinculation" argument.
    /// </summary>
    public class WifisFragmentList : AndroidX.Fragment.App.Fragment
    {
        private List<WifiTable> Wifis_List;
        private ListView ListWifis;
        private Button BtnAdd;
        private int Vinculation;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.wifis_list, container, false);
            Activity.Title = GetString(Resource.String.win8_nets);

            Vinculation = Arguments != null ? Arguments.GetInt("vinculation") : 0;

            Wifis_List = WifiDatabase.GetDatabase().getList(clsEnvironment.Home).ToList();
            List<string> ssids = Wifis_List.Select(w => w.SSID).ToList();
            // Without networks a single row with the message is shown, and it cannot be opened.
            if (ssids.Count == 0)
            {
                ssids.Add(GetString(Resource.String.Wifi_NoConfig));
            }

            ListWifis = view.FindViewById<ListView>(Resource.Id.listWifis);
            ListWifis.Adapter = new ArrayAdapter<string>(Activity, Resource.Layout.wifis_list_item, ssids);
            ListWifis.ItemClick += ListWifis_ItemClick;

            BtnAdd = view.FindViewById<Button>(Resource.Id.btnAddWifi);
            BtnAdd.Click += BtnAdd_Click;
            return view;
        }

        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                ListWifis.ItemClick -= ListWifis_ItemClick;
                BtnAdd.Click -= BtnAdd_Click;
                GC.Collect();
            }
            catch
            {
            }
        }

        private void ListWifis_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            if (e.Position >= Wifis_List.Count)
            {
                return;
            }

            FragmentTransaction transaction = Activity.SupportFragmentManager.BeginTransaction();
            transaction.Replace(Resource.Id.content_frame, new WifisFragmentEditar());
            transaction.AddToBackStack("WifisFragmentEditar");
            transaction.Commit();
        }

        private void BtnAdd_Click(object sender, EventArgs e)
        {
            WifiAssistant1 fragment = new WifiAssistant1();
            Bundle args = new Bundle();
            args.PutInt("vinculation", Vinculation);
            fragment.Arguments = args;

            FragmentTransaction transaction = Activity.SupportFragmentManager.BeginTransaction();
            transaction.Replace(Resource.Id.frame_content, fragment);
            transaction.AddToBackStack("WifiAssistant1");
            transaction.Commit();
        }
    }
}
