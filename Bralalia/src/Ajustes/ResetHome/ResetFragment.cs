using System;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Bralalia.Linkers.Reset;
using Core.Errors;

namespace Bralalia.Ajustes.ResetHome
{
    /// <summary>
    /// Reset of the active home: after confirmation every window of the home is reset on the
    /// server and removed from the app.
    /// </summary>
    public class ResetFragment : AndroidX.Fragment.App.Fragment
    {
        public Button BtnReset;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.reset_home, container, false);
            Activity.Title = GetString(Resource.String.title_reset_home);

            BtnReset = view.FindViewById<Button>(Resource.Id.btnResetHome);
            BtnReset.Click += BtnReset_Click;
            return view;
        }

        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                BtnReset.Click -= BtnReset_Click;
                GC.Collect();
            }
            catch
            {
            }
        }

        private void BtnReset_Click(object sender, EventArgs e)
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(Activity);
            alert.SetTitle("Bralalia:");
            alert.SetMessage(GetString(Resource.String.reset_home_question));
            alert.SetCancelable(true);
            alert.SetPositiveButton(GetString(Resource.String.text69), (senderAlert, args) =>
            {
                ResetDo();
            });
            alert.SetNegativeButton(GetString(Resource.String.text66), (senderAlert, args) =>
            {
                Toast.MakeText(Activity, clsErrorCode.getErrorMessage(759), ToastLength.Long).Show();
            });
            alert.Create().Show();
        }

        private void ResetDo()
        {
            BtnReset.Enabled = false;
            new Task(() =>
            {
                bool done = LinkerReset.ControlReset_Click();
                Activity?.RunOnUiThread(() =>
                {
                    BtnReset.Enabled = true;
                    Toast.MakeText(Activity, done ? GetString(Resource.String.reset_home_done) : clsErrorCode.getErrorMessage(751), ToastLength.Long).Show();
                });
            }).Start();
        }
    }
}
