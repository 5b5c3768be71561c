/*
 * Runs the server-side deletion of the stored push token on a worker thread while a progress
 * dialog is shown, and afterwards marks notifications as inactive. Android runs the steps in this
 * order: OnPreExecute on the UI thread opens the dialog, DoInBackground on a worker thread calls
 * Delete_Do, and OnPostExecute or OnCancelled on the UI thread closes the dialog and disposes the
 * task. Delete_Do reads the token from shared preferences and writes a flag to them. If the
 * deletion succeeds, it also tells the optional fragment to switch its view.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using Bralalia.Alarmas;
using Bralalia.Comunicaciones;
using Bralalia.Linkers.Notifications.Delete;
using Bralalia.Linkers.Notifications.Register;
using Bralalia.Principal.Utils;
using Core.Environment;
using Modelo.Notifications;
using System;

namespace Bralalia.Principal.Services
{
    public class DeleteTokenAsyncTask : AsyncTask
    {
        public Activity _context;
        public DialogManager Dm;
        public Dialog DialogProgressBar;
        public ProgressDialog _progressDialog;
        /// <summary>
        /// Optional. When null, the deletion still runs but no view is switched.
        /// </summary>
        public AlarmasFragmentNotificaciones MyFragment;

        public DeleteTokenAsyncTask(Activity context, AlarmasFragmentNotificaciones myFragment = null)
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
                // Reached only if creating or showing the DialogManager progress bar throws. It
                // builds a cancelable ProgressDialog with the same progress layout instead.
                _progressDialog = new ProgressDialog(_context);
                _progressDialog.Window.SetBackgroundDrawable(_context.Resources.GetDrawable(Resource.Drawable.progress_dialog_background));
                _progressDialog.SetContentView(Resource.Layout.progress);
                _progressDialog.SetCancelable(true);
            }
        }

        protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
        {
            Delete_Do(_context);
            // The task result is always true, whatever Delete_Do returns.
            return true;
        }

        protected override void OnPostExecute(Java.Lang.Object result)
        {
            base.OnPostExecute(result);
            // The dialog is closed before Dispose releases the task object.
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
        /// Any exception is swallowed and reported as false, for example when OnPreExecute failed
        /// before Dm was assigned. The callers in this class ignore the value.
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
        /// Returns false only when the server call or the preference update throws. With no
        /// connection, or when deleteDo returns false, nothing changes and it still returns true.
        /// </summary>
        public bool Delete_Do(Activity activity)
        {
            if (ComunicacionesClase.isConexion())
            {
                // The token comes from the "Tokens" preferences under "PushInstanceToken". If it
                // was never stored, it is null and is passed on unchanged.
                string myToken = Android.App.Application.Context.GetSharedPreferences("Tokens", FileCreationMode.Private).GetString("PushInstanceToken", null);
                // Logs only whether a token exists, as "-" or "***", and never its value.
                System.Console.WriteLine("EL TOKEN ES:  {0}", string.IsNullOrEmpty(myToken) ? "-" : "***");

                try
                {
                    if (LinkerDeleteNotification.deleteDo(clsEnvironment.Id, clsEnvironment.Pin, myToken, "android"))
                    {
                        ISharedPreferencesEditor editor_notif = Android.App.Application.Context.GetSharedPreferences("Notifications", FileCreationMode.Private).Edit();
                        // RefreshTokenAsyncTask sets this flag back to false after a successful
                        // refresh. Apply saves the change asynchronously.
                        editor_notif.PutBoolean("InactiveNotification", true);
                        editor_notif.Apply();

                        if (MyFragment != null)
                        {
                            // Delete_Do runs on the worker thread from DoInBackground, so the
                            // fragment's view change is posted to the UI thread.
                            activity.RunOnUiThread(() =>
                            {
                                MyFragment.ChangeView(false);
                            });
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
