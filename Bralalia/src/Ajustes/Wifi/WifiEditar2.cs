using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;

namespace Bralalia.Ajustes.Wifi
{
    /// <summary>
    /// Step 2 of changing the home's Wi-Fi: scans the networks in range into spinScan and passes
    /// the chosen SSID on to WifiEditar3 (password). "trigger" and "ScanState" come in the
    /// arguments and go on to the next step; ScanState 1 means a scan was already done, so the
    /// scan runs again on return.
    /// </summary>
    public class WifiEditar2 : AndroidX.Fragment.App.Fragment
    {
        public Spinner spinScan;
        private Button BtnScan;
        private Button BtnNext;

        private int trigger;
        private int ScanState;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.wifieditar2, container, false);
            Activity.Title = GetString(Resource.String.win8_nets);

            spinScan = view.FindViewById<Spinner>(Resource.Id.spinnerScanWifi);
            BtnScan = view.FindViewById<Button>(Resource.Id.btnScanWifi);
            BtnNext = view.FindViewById<Button>(Resource.Id.btnNextWifi);

            if (Arguments != null)
            {
                trigger = Arguments.GetInt("trigger");
                ScanState = Arguments.GetInt("ScanState");
            }

            BtnScan.Click += BtnScan_Click;
            BtnNext.Click += BtnNext_Click;

            if (ScanState == 1)
            {
                Scan();
            }
            return view;
        }

        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                BtnScan.Click -= BtnScan_Click;
                BtnNext.Click -= BtnNext_Click;
                GC.Collect();
            }
            catch
            {
            }
        }

        private void BtnScan_Click(object sender, EventArgs e)
        {
            Scan();
        }

        private void Scan()
        {
            ScanState = 1;
            WifiEditar2Service scan = new WifiEditar2Service(Activity, this);
            try
            {
                scan.ExecuteOnExecutor(AsyncTask.ThreadPoolExecutor);
            }
            catch
            {
                scan.Execute();
            }
        }

        private void BtnNext_Click(object sender, EventArgs e)
        {
            try
            {
                string ssid = spinScan.SelectedItem.ToString();
                if (clsEditWifi.setSsid(ssid, clsEditWifi.Bssids[ssid]))
                {
                    WifiEditar3 fragment = new WifiEditar3();
                    Bundle bundle = new Bundle();
                    bundle.PutInt("trigger", trigger);
                    bundle.PutInt("ScanState", ScanState);
                    fragment.Arguments = bundle;

                    FragmentTransaction transaction = Activity.SupportFragmentManager.BeginTransaction();
                    transaction.Replace(Resource.Id.content_frame, fragment);
                    transaction.AddToBackStack(null);
                    transaction.Commit();
                    return;
                }
            }
            catch
            {
            }
            Toast.MakeText(Activity, GetString(Resource.String.ssid_no_valido), ToastLength.Long).Show();
        }
    }
}
