/*
 * Registers the push token stored under "PushInstanceToken" with the server on a background
 * thread. OnPreExecute shows a progress dialog, DoInBackground runs Update_Do, and OnPostExecute
 * or OnCancelled closes the dialog and disposes the task. The dialog fields are set in
 * OnPreExecute and read again by cancelProgress. When registration succeeds, the optional fragment
 * gets ChangeView(true) and NewDeviceToken may be cleared.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using Bralalia.Alarmas;
using Bralalia.Comunicaciones;
using Bralalia.Linkers.Notifications.Register;
using Bralalia.Principal.Utils;
using Core.Environment;
using Modelo.Notifications;
using System;

namespace Bralalia.Principal.Services
{
    /// <summary>
    /// Background task that registers the stored push token with the server, with a progress dialog
    /// shown meanwhile.
    /// </summary>
    public class StoreTokenAsyncTask : AsyncTask
    {
        public Activity _context;
        public DialogManager Dm;
        public Dialog DialogProgressBar;
        public ProgressDialog _progressDialog;
        /// <summary>
        /// May be null. Then a successful registration changes no view and can only clear
        /// NewDeviceToken.
        /// </summary>
        public AlarmasFragmentNotificaciones MyFragment;

        public StoreTokenAsyncTask(Activity context, AlarmasFragmentNotificaciones myFragment = null)
        {
            _context = context;
            MyFragment = myFragment;
        }

        protected override void OnPreExecute()
        {
            base.OnPreExecute();
            try
            {
                Dm = new DialogManager(_context);
                DialogProgressBar = Dm.CreateDialogProgressBar(Resource.Layout.progress, true);
                Dm.SetDialogProgressBar(true, DialogProgressBar);
            }
            catch
            {
                // Reached only when the DialogManager path throws. A cancelable ProgressDialog
                // with the same layout is configured in _progressDialog, and Dm or
                // DialogProgressBar may stay null.
                _progressDialog = new ProgressDialog(_context);
                _progressDialog.Window.SetBackgroundDrawable(_context.Resources.GetDrawable(Resource.Drawable.progress_dialog_background));
                _progressDialog.SetContentView(Resource.Layout.progress);
                _progressDialog.SetCancelable(true);
            }
        }

        protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
        {
            // _context is passed as activity, so registerDo and the UI-thread post use the same
            // Activity.
            Update_Do(_context);
            return true;
        }

        protected override void OnPostExecute(Java.Lang.Object result)
        {
            base.OnPostExecute(result);
            // cancelProgress catches its own exceptions, including a null Dm after the fallback
            // path, so Dispose still runs.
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
                // The dialog is hidden before DialogProgressBar is disposed.
                Dm.SetDialogProgressBar(false, DialogProgressBar);
                DialogProgressBar.Dispose();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool Update_Do(Activity activity)
        {
            // With no connection nothing is sent and true is returned.
            if (ComunicacionesClase.isConexion())
            {
                // Null when no token has been stored. The null value is passed to registerDo
                // unchanged.
                string myToken = Android.App.Application.Context.GetSharedPreferences("Tokens", FileCreationMode.Private).GetString("PushInstanceToken", null);
                // Writes "-" when the token is null or empty and "***" otherwise, so the token
                // value never reaches the log.
                System.Console.WriteLine("EL TOKEN ES:  {0}", string.IsNullOrEmpty(myToken) ? "-" : "***");

                try
                {
                    // A successful registration does not write InactiveNotification, unlike the
                    // refresh and delete tasks.
                    if (LinkerRegisterNotification.registerDo(myToken, "android", _context, null))
                    {
                        if (MyFragment != null)
                        {
                            // Posted to the UI thread because Update_Do runs on the background
                            // thread.
                            activity.RunOnUiThread(() =>
                            {
                                MyFragment.ChangeView(true);
                            });
                        }

                        // NewDeviceToken is cleared only if a local notification record exists for
                        // the current user.
                        if (NotificationDatabase.GetDatabase().Exist(clsEnvironment.Id))
                        {
                            clsEnvironment.NewDeviceToken = false;
                        }
                    }
                }
                catch
                {
                    // DoInBackground discards this result and still returns true.
                    return false;
                }
            }
            // Also returned when there is no connection or registerDo returns false, so true does
            // not mean the token was registered.
            return true;
        }
    }
}
