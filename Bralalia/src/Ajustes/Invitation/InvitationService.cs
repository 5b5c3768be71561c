/*
 * Fetches an invitation off the UI thread. OnPreExecute shows a progress dialog, and
 * DoInBackground calls LinkerInvitation.getInvitation, then on success posts the invitation and
 * date text to the InvitationActivity's fields through RunOnUiThread, or otherwise shows a toast.
 * OnPostExecute and OnCancelled both close the dialog; only OnCancelled also disposes the task.
 */
using Bralalia.Linkers.Administrador.Invitation;
using Bralalia.Principal.Utils;
using Java.Lang;
using System;
using Android.Content;
using Android.Widget;

namespace Bralalia.Ajustes.Invitation
{
    public class InvitationService : Android.OS.AsyncTask
    {
        Android.App.Activity Ctx;
        public DialogManager Dm;
        public Android.App.Dialog DialogProgressBar;
        /// <summary>
        /// Its txtInvitation and txtDate fields are written on the UI thread after a successful
        /// fetch.
        /// </summary>
        InvitationActivity MyFragment;

        private Android.App.ProgressDialog _progressDialog;

        public InvitationService(Android.App.Activity ctx, InvitationActivity fragment)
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
            return getInvitation(Ctx);

        }

        protected override void OnPostExecute(Java.Lang.Object result)
        {

            base.OnPostExecute(result);


            cancelProgress();


        }

        protected override void OnCancelled()
        {

            base.OnCancelled();

            cancelProgress();

            base.Dispose();

        }

        /// <summary>
        /// Returns false instead of throwing when Dm or DialogProgressBar is null, as after the
        /// fallback path in OnPreExecute.
        /// </summary>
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

        bool getInvitation(Android.App.Activity _context)
        {
            try
            {
                if (LinkerInvitation.getInvitation())
                {
                    _context.RunOnUiThread(() => {


                        // Every '0' in the invitation is shown as 'Ø', so "A10B" displays as
                        // "A1ØB".
                        MyFragment.txtInvitation.Text = LinkerInvitation.Data.Invitation.Replace("0", "Ø");
                        MyFragment.txtDate.Text = MyFragment.GetString(Resource.String.content_date_invitation);

                    });


                    return true;
                }
                else
                {
                   
                    _context.RunOnUiThread(()=> {

                        // Failure shows the message LinkerInvitation left in Error_Message.
                        Toast.MakeText(Ctx, LinkerInvitation.Error_Message, ToastLength.Long).Show();

                    
                    });
                  

                    return false;
                }
            }

            catch
            {
                // Any exception on the background side shows the message for error code 751 and
                // returns false.
                _context.RunOnUiThread(() => {

                    Toast.MakeText(Ctx, Core.Errors.clsErrorCode.getErrorMessage(751), ToastLength.Long).Show();
                

                });


                return false;
            }



        }
    }

}
