using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Core.Environment;
using Modelo.Wifi;

namespace Bralalia.Ajustes.Wifi
{
    /// <summary>
    /// Wi-Fi network saved for the active home: shows its SSID, changes it (scan, then password)
    /// or deletes it with WifiReset, which calls getSsid afterwards.
    /// </summary>
    public class WifisFragmentEditar : AndroidX.Fragment.App.Fragment
    {
        public TextView TxtSsid;
        private Button BtnEdit;
        private Button BtnReset;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.wifis_editar, container, false);
            Activity.Title = GetString(Resource.String.win8_nets);

            TxtSsid = view.FindViewById<TextView>(Resource.Id.txtSsidActual);
            BtnEdit = view.FindViewById<Button>(Resource.Id.btnEditWifi);
            BtnReset = view.FindViewById<Button>(Resource.Id.btnResetWifi);

            BtnEdit.Click += BtnEdit_Click;
            BtnReset.Click += BtnReset_Click;

            getSsid();
            return view;
        }

        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                BtnEdit.Click -= BtnEdit_Click;
                BtnReset.Click -= BtnReset_Click;
                GC.Collect();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Shows the SSID saved for the active home, or the "not configured" text.
        /// </summary>
        public void getSsid()
        {
            string ssid = WifiDatabase.GetDatabase().getSsidByHome(clsEnvironment.Home);
            TxtSsid.Text = string.IsNullOrEmpty(ssid) ? GetString(Resource.String.Wifi_NoConfig) : ssid;
        }

        private void BtnEdit_Click(object sender, EventArgs e)
        {
            WifiEditar2 fragment = new WifiEditar2();
            Bundle bundle = new Bundle();
            bundle.PutInt("trigger", 0);
            bundle.PutInt("ScanState", 0);
            fragment.Arguments = bundle;

            FragmentTransaction transaction = Activity.SupportFragmentManager.BeginTransaction();
            transaction.Replace(Resource.Id.content_frame, fragment);
            // WifiEditar3 pops "Wifi" when it finishes, so the edit steps leave the back stack.
            transaction.AddToBackStack("Wifi");
            transaction.Commit();
        }

        private void BtnReset_Click(object sender, EventArgs e)
        {
            WifiReset reset = new WifiReset(Activity, this);
            try
            {
                reset.ExecuteOnExecutor(AsyncTask.ThreadPoolExecutor);
            }
            catch
            {
                reset.Execute();
            }
        }
    }
}
