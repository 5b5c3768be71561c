/*
 * Runs the associate request off the UI thread. OnPreExecute shows a progress dialog,
 * DoInBackground sends the fragment's invitation text through LinkerAsociarHome and posts a toast
 * with the outcome back to the UI thread, and OnPostExecute or OnCancelled closes the dialog and
 * disposes the task. The fragment passed in must already have txtInvitation bound, since the
 * background step reads it.
 */
using Bralalia.Linkers.Administrador.Asociar_Home;
using Bralalia.Principal.Utils;
using Java.Lang;
using System;
using Android.Content;
using Android.Widget;

namespace Bralalia.Ajustes.Associate
{
    public class AssociateService : Android.OS.AsyncTask
    {
        Android.App.Activity Ctx;
        public DialogManager Dm;
        public Android.App.Dialog DialogProgressBar;
        public AssociateFragment MyFragment;

        /// <summary>
        /// Built only on the fallback path, when the DialogManager setup throws.
        /// </summary>
        private Android.App.ProgressDialog _progressDialog;

        public AssociateService(Android.App.Activity ctx, AssociateFragment fragment)
        {
            MyFragment = fragment;


            Ctx = ctx;


        }


        protected override void OnPreExecute()
        {

            base.OnPreExecute();




            try
            {
                Dm = new DialogManager(Ctx);
                DialogProgressBar = Dm.CreateDialogProgressBar(Resource.Layout.progress_dialog, true);

                Dm.SetDialogProgressBar(true, DialogProgressBar);



            }


            catch
            {



                // Fallback dialog when DialogManager cannot create or show its progress bar.
                _progressDialog = new Android.App.ProgressDialog(Ctx);
                _progressDialog.Window.SetBackgroundDrawable(Ctx.Resources.GetDrawable(Resource.Drawable.progress_dialog_background));
                _progressDialog.SetContentView(Resource.Layout.Loading);
                _progressDialog.SetCancelable(true);




            }


        }

        protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
        {

            // The bool result becomes a Java.Lang.Object for OnPostExecute, which does not look at
            // its value.
            return associateDo(Ctx);

        }

        protected override void OnPostExecute(Java.Lang.Object result)
        {

            base.OnPostExecute(result);


            // cancelProgress returns false instead of throwing when Dm or DialogProgressBar is
            // null, as after the fallback path in OnPreExecute.
            cancelProgress();

            // Disposes the task's managed peer once the dialog is closed; the task must not be
            // used afterwards.
            base.Dispose();


        }

        protected override void OnCancelled()
        {

            base.OnCancelled();

            cancelProgress();

            base.Dispose();

        }

        bool cancelProgress()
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

        bool associateDo(Android.App.Activity _context)
        {
            try
            {
                // Reads the EditText on the background thread; toasts go through RunOnUiThread
                // because they must be shown on the UI thread.
                if (LinkerAsociarHome.associateDo(MyFragment.txtInvitation.Text))
                {
                    _context.RunOnUiThread(() => {

                        Toast.MakeText(Ctx, MyFragment.GetString(Resource.String.message_updated), ToastLength.Long).Show();



                    });
                    return true;
                }
                else
                {

                    _context.RunOnUiThread(() => {

                        Toast.MakeText(Ctx, LinkerAsociarHome.Error_Message, ToastLength.Long).Show();



                    });

                    return false;
                }
            }

            catch
            {
                // Any exception, such as a null fragment field, shows the message for error code
                // 751 and returns false.
                _context.RunOnUiThread(() => {

                    Toast.MakeText(Ctx, Core.Errors.clsErrorCode.getErrorMessage(751), ToastLength.Long).Show();


                });

                return false;
            }



        }
    }

}
