using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Core.Environment;
using Modelo.DeviceWifi;
using Modelo.Wifi;

namespace Bralalia.Ventanas.Utils
{
    /// <summary>
    /// Shown by the window edit screen when the device has no Wi-Fi: lists the home's Wi-Fi
    /// networks; the one picked is kept as the device's network and the edit screen's Wi-Fi text
    /// and state are refreshed.
    /// </summary>
    public class DialogFragmentDeviceWifiList : DialogFragment
    {
        public VentanasFragmentEditar FragmentEditar;
        public int DeviceType;
        public string DeviceId;

        private List<WifiTable> Wifis_List;
        private ListView ListWifis;
        private Button BtnClose;

        public static DialogFragmentDeviceWifiList NewInstance(Bundle bundle)
        {
            DialogFragmentDeviceWifiList fragment = new DialogFragmentDeviceWifiList
            {
                Arguments = bundle
            };
            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.dialog_device_wifi_list, container, false);

            Wifis_List = WifiDatabase.GetDatabase().getList(clsEnvironment.Home).ToList();

            ListWifis = view.FindViewById<ListView>(Resource.Id.listDeviceWifi);
            ListWifis.Adapter = new ArrayAdapter<string>(Activity, Resource.Layout.wifis_list_item, Wifis_List.Select(w => w.SSID).ToList());
            ListWifis.ItemClick += ListWifis_ItemClick;

            BtnClose = view.FindViewById<Button>(Resource.Id.btnDeviceWifiClose);
            BtnClose.Click += (sender, e) => Dismiss();

            return view;
        }

        private void ListWifis_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            WifiTable wifi = Wifis_List[e.Position];

            DeviceWifiTable deviceWifi = DeviceWifiDatabase.GetDatabase().Get(DeviceId);
            if (deviceWifi == null)
            {
                DeviceWifiDatabase.GetDatabase().insert(new DeviceWifiTable { Device_Id = DeviceId, Id_Home = clsEnvironment.Home, Ssid = wifi.SSID, Bssid = wifi.BSSID });
            }
            else
            {
                deviceWifi.Ssid = wifi.SSID;
                deviceWifi.Bssid = wifi.BSSID;
                DeviceWifiDatabase.GetDatabase().update(deviceWifi);
            }

            try
            {
                FragmentEditar.WifiSSIDInfoTextView.Text = FragmentEditar.ComposeWifiSsidInfo(DeviceType);
            }
            catch
            {
            }
            Dismiss();
        }
    }
}
