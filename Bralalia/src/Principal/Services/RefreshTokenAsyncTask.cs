/*
 * Re-registers the stored push token with the server on a worker thread behind a progress dialog,
 * and afterwards marks notifications as active again. The order of calls matches
 * DeleteTokenAsyncTask: OnPreExecute shows the dialog, DoInBackground calls Update_Do, and
 * OnPostExecute or OnCancelled closes the dialog and disposes the task. A successful refresh
 * clears the inactive flag in shared preferences and switches the optional fragment's view on. It
 * also clears clsEnvironment.NewDeviceToken when a notification record exists for the current
 * user.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using Bralalia.Alarmas;
using Bralalia.Comunicaciones;
using Bralalia.Linkers.Notifications.Register;
using Bralalia.Linkers.Notifications.Refresh;
using Bralalia.Principal.Utils;
using Core.Environment;
using Modelo.Notifications;
using System;

namespace Bralalia.Principal.Services
{
    public class RefreshTokenAsyncTask : AsyncTask
    {
        public Activity _context;
        public DialogManager Dm;
        public Dialog DialogProgressBar;
        public ProgressDialog _progressDialog;
        /// <summary>
        /// Optional. When null, no view is switched after the refresh.
        /// </summary>
        public AlarmasFragmentNotificaciones MyFragment;

        public RefreshTokenAsyncTask(Activity context, AlarmasFragmentNotificaciones myFragment = null)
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
                // Reached only if the DialogManager progress bar cannot be created or shown. It
                // configures a cancelable ProgressDialog with the same layout.
                _progressDialog = new ProgressDialog(_context);
                _progressDialog.Window.SetBackgroundDrawable(_context.Resources.GetDrawable(Resource.Drawable.progress_dialog_background));
                _progressDialog.SetContentView(Resource.Layout.progress);
                _progressDialog.SetCancelable(true);
            }
        }

        protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
        {
            Update_Do(_context);
            // Update_Do's boolean is not used. The task always reports true.
            return true;
        }

        protected override void OnPostExecute(Java.Lang.Object result)
        {
            base.OnPostExecute(result);
            // The dialog is closed first, then the task is disposed.
            cancelProgress();
            Dispose();
        }

        protected override void OnCancelled()
        {
            base.OnCancelled();
            cancelProgress();
            Dispose();
        }

        /// <summary>
        /// Swallows any exception and returns false, for example when Dm is still null because
        /// OnPreExecute took its catch path.
        /// </summary>
        private bool cancelProgress()
        {
            try
            {
                Dm.SetDialogProgressBar(false, DialogProgressBar);
                DialogProgressBar.Dispose();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns false only if something inside the try throws. With no connection, or when
        /// refreshDo returns false, it returns true and changes nothing.
        /// </summary>
        public bool Update_Do(Activity activity)
        {
            if (ComunicacionesClase.isConexion())
            {
                string myToken = Android.App.Application.Context.GetSharedPreferences("Tokens", FileCreationMode.Private).GetString("PushInstanceToken", null);
                // Only a "-" for a missing token or "***" for a present one is printed.
                System.Console.WriteLine("EL TOKEN ES:  {0}", string.IsNullOrEmpty(myToken) ? "-" : "***");

                try
                {
                    // The stored token is passed as both of the first two arguments, together with
                    // the platform "android" and the activity.
                    if (LinkerRefreshNotification.refreshDo(myToken, myToken, "android", activity, null))
                    {
                        ISharedPreferencesEditor editor_notif = Android.App.Application.Context.GetSharedPreferences("Notifications", FileCreationMode.Private).Edit();
                        // Clears the flag that DeleteTokenAsyncTask sets, so notifications count
                        // as active again.
                        editor_notif.PutBoolean("InactiveNotification", false);
                        editor_notif.Apply();

                        if (MyFragment != null)
                        {
                            // Update_Do runs on the worker thread, so the fragment update is
                            // posted to the UI thread.
                            activity.RunOnUiThread(() =>
                            {
                                MyFragment.ChangeView(true);
                            });
                        }

                        // NewDeviceToken is cleared only after a successful refresh and only if
                        // NotificationDatabase has an entry for clsEnvironment.Id. Otherwise it
                        // keeps its value.
                        if (NotificationDatabase.GetDatabase().Exist(clsEnvironment.Id))
                        {
                            clsEnvironment.NewDeviceToken = false;
                        }
                    }
                }
                catch
                {
                    return false;
                }
            }
            return true;
        }
    }
}
