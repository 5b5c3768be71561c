using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Bralalia.Linkers.OAuth2;
using Bralalia.Principal.Utils;
using Core.Errors;

namespace Bralalia.Integration
{
    /// <summary>
    /// Requests an OAuth2 validation code for the current home and shows it in the
    /// TxtValidationCode of the page view passed in.
    /// </summary>
    public class ValidationCodeService : AsyncTask
    {
        public Activity _context;
        public DialogManager Dm;
        public Dialog DialogProgressBar;

        public AjustesIntegrationFragmentVCode Fragment;
        public View CurrentView;

        public ValidationCodeService(Activity context, AjustesIntegrationFragmentVCode fragment, View currentView)
        {
            _context = context;
            Fragment = fragment;
            CurrentView = currentView;
        }

        protected override void OnPreExecute()
        {
            base.OnPreExecute();
            try
            {
                Dm = new DialogManager(_context);
                DialogProgressBar = Dm.CreateDialogProgressBar(Resource.Layout.layout_connection_progress_load, true);
                Dm.SetDialogProgressBar(true, DialogProgressBar);
            }
            catch
            {
            }
        }

        protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
        {
            return getCode(_context);
        }

        protected override void OnPostExecute(Java.Lang.Object result)
        {
            base.OnPostExecute(result);
            cancelProgress();
            Dispose();
        }

        protected override void OnCancelled()
        {
            base.OnCancelled();
            cancelProgress();
            Dispose();
        }

        private bool cancelProgress()
        {
            try
            {
                Dm.SetDialogProgressBar(false, DialogProgressBar);
                DialogProgressBar.Dispose();
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Función para obtener el código de validación
        /// </summary>
        public bool getCode(Activity _context)
        {
            try
            {
                if (LinkerValidationCode.get_do())
                {
                    string Code = LinkerValidationCode.Data.Code;
                    _context.RunOnUiThread(() =>
                    {
                        CurrentView.FindViewById<TextView>(Resource.Id.TxtValidationCode).Text = Code;
                    });
                    return true;
                }
                else
                {
                    _context.RunOnUiThread(() =>
                        Toast.MakeText(_context, LinkerValidationCode.Error_Message, ToastLength.Long).Show()
                    );
                    return false;
                }
            }
            catch
            {
                _context.RunOnUiThread(() =>
                    Toast.MakeText(_context, clsErrorCode.getErrorMessage(clsErrorCode.ANDROID_ERROR), ToastLength.Long).Show()
                );
                return false;
            }
        }
    }
}
