/*
 * Background task that submits the registration form of a UserRegisterActivity while a progress
 * dialog is shown. DoInBackground calls Register_Do, which checks connectivity and passes the
 * user, password and repeat fields to LinkerRegister.registerDo. On success it opens
 * DrawerActivityPrincipal and finishes the form, and failures appear as toasts on the UI thread.
 * The dialog is closed by OnPostExecute or, when Register_Do cancels the task, by OnCancelled.
 */
using System;

using Android.App;
using Android.OS;
using Android.Widget;
using Bralalia.Comunicaciones;
using Bralalia.Linkers.Register;
using Bralalia.Principal.Utils;
using Core.Errors;
using Modelo.Usuarios;

namespace Bralalia.Register
{
    public class UserRegisterService : AsyncTask
    {
        public Activity _context;

        public DialogManager Dm;
        public Dialog DialogProgressBar;
        public ProgressDialog _progressDialog;

        public UserRegisterActivity Fragment;

        public UserRegisterService(Activity context, UserRegisterActivity Fragment)
        {
            _context = context;
            this.Fragment = Fragment;
        }

        protected override void OnPreExecute()
        {
            base.OnPreExecute();

            try
            {
                // If the DialogManager path throws, a plain ProgressDialog with the app's
                // background and layout is set up instead.
                Dm = new DialogManager(_context);
                DialogProgressBar = Dm.CreateDialogProgressBar(Resource.Layout.basic_progress_bar, true);
                Dm.SetDialogProgressBar(true, DialogProgressBar);
            }
            catch
            {
                _progressDialog = new ProgressDialog(_context);
                _progressDialog.Window.SetBackgroundDrawable(_context.Resources.GetDrawable(Resource.Drawable.dialog));
                _progressDialog.SetContentView(Resource.Layout.template_progress_activity);
                _progressDialog.SetCancelable(true);
            }
        }

        protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
        {
            // Register_Do's result is discarded, and the task result is always true.
            Register_Do(_context);
            return true;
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

        /// <summary>
        /// Any exception while closing, for example a null dialog after the fallback path, gives
        /// false.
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

        public bool Register_Do(Activity _context)
        {
            try
            {
                ComunicacionesClase.ComprobarComunicaciones();

                if (ComunicacionesClase.isConexion())
                {

                    UsuarioTable usuario = new UsuarioTable();

                    // The three text fields are read on the background thread, and their contents
                    // go to the linker unchanged.
                    bool result = LinkerRegister.registerDo(Fragment.txtUser.Text, Fragment.txtPass.Text, Fragment.txtRepeat.Text);

                    if (result)
                    {
                        // ClearTop closes any activities above an existing DrawerActivityPrincipal
                        // in the task instead of stacking a second one. The registration form then
                        // finishes.
                        Android.Content.Intent intent = new Android.Content.Intent(Fragment.BaseContext, typeof(DrawerActivityPrincipal));
                        intent.SetFlags(Android.Content.ActivityFlags.ClearTop);
                        Fragment.StartActivity(intent);
                        Fragment.Finish();
                    }
                    else
                    {
                        _context.RunOnUiThread(() =>
                        {
                            Toast.MakeText(_context, LinkerRegister.Error_Message, ToastLength.Short).Show();
                        });
                        // Neither the failure branch nor the offline branch cancels the task, so
                        // OnPostExecute closes the dialog.
                        return false;
                    }

                }
                else
                {
                    _context.RunOnUiThread(() =>
                    {
                        Toast.MakeText(_context, clsErrorCode.getMessage(756), ToastLength.Short).Show();
                    });
                    return false;
                }

                // Cancel(true) after success or an exception makes AsyncTask call OnCancelled
                // instead of OnPostExecute. Both of those close the dialog and dispose the task.
                Cancel(true);
                return true;
            }
            catch
            {
                _context.RunOnUiThread(() =>
                {
                    Toast.MakeText(_context, clsErrorCode.getErrorMessage(750), ToastLength.Short).Show();
                });
                Cancel(true);
                return false;
            }
        }
    }

}
