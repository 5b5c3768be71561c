/*
 * Background task that asks LinkerAssociateList to process a leave for one user id while a
 * progress dialog is shown. LeaveFragmentPrincipal creates it, OnPreExecute opens the dialog, and
 * DoInBackground calls Leave_Do, which reports the outcome in a toast through RunOnUiThread.
 * OnPostExecute closes the dialog and replaces the fragment with a new list, which then reloads.
 */
using System;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Widget;
using Bralalia.Linkers.Principal.Menu.Associate_List;
using Bralalia.Principal.Utils;
using Core.Errors;

namespace Bralalia.Leave_Associates
{
    public class LeaveService : AsyncTask
    {
        public Activity Ctx;
        public DialogManager Dm;
        public Dialog DialogProgressBar;

        public ProgressDialog _progressDialog;

        public int Id_User;
        public LeaveFragmentPrincipal Fragment;

        public LeaveService(Activity context, LeaveFragmentPrincipal fragment, int id_user)
        {
            Id_User = id_user;
            Ctx = context;
            Fragment = fragment;
        }


        protected override void OnPreExecute()
        {
            base.OnPreExecute();

            try
            {
                // If the DialogManager path throws, a plain ProgressDialog with the app's
                // background and layout is set up instead.
                Dm = new DialogManager(Ctx);
                DialogProgressBar = Dm.CreateDialogProgressBar(Resource.Layout.basic_progress_bar, true);
                Dm.SetDialogProgressBar(true, DialogProgressBar);
            }
            catch
            {
                _progressDialog = new ProgressDialog(Ctx);
                _progressDialog.Window.SetBackgroundDrawable(Ctx.Resources.GetDrawable(Resource.Drawable.dialog));
                _progressDialog.SetContentView(Resource.Layout.template_progress_activity);
                _progressDialog.SetCancelable(true);
            }
        }

        protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
        {
            // The task result is always true whatever Leave_Do returns, so OnPostExecute rebuilds
            // the list after both success and failure.
            Leave_Do(Ctx);
            return true;
        }

        protected override void OnPostExecute(Java.Lang.Object result)
        {
            base.OnPostExecute(result);
            cancelProgress();

            //update fragment

            LeaveFragmentPrincipal detailFragment = new LeaveFragmentPrincipal();
            // The transaction is begun first. The back stack is then popped up to and including
            // the "Main" entry before a new LeaveFragmentPrincipal replaces the container content
            // under the "AsociatesList" entry.
            AndroidX.Fragment.App.FragmentTransaction transaction = Fragment.FragmentManager.BeginTransaction();
            Fragment.FragmentManager.PopBackStack("Main", (int)Android.App.PopBackStackFlags.Inclusive);
           
            transaction.Replace(Resource.Id.FragmentContainer, detailFragment);
            transaction.AddToBackStack("AsociatesList");
            transaction.Commit();


            // Dispose releases the task's managed wrapper once the UI update has been committed.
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
        /// false and leaves the screen unchanged.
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
        /// Runs on the background thread, so every toast goes through RunOnUiThread. After a
        /// successful leave it waits three seconds before the success toast and return.
        /// </summary>
        public bool Leave_Do(Activity Ctx)
        {
            try
            {
                if (LinkerAssociateList.leaveDo(Id_User))
                {
                    System.Threading.Thread.Sleep(3000);

                    Ctx.RunOnUiThread(() =>
                    {
                        Toast.MakeText(Ctx, Fragment.GetString(Resource.String.leave_associate_ok), ToastLength.Short).Show();
                    });

                    return true;

                }

                Ctx.RunOnUiThread(() =>
                {
                    Toast.MakeText(Ctx,LinkerAssociateList.Error_Message, ToastLength.Short).Show();
                });

                return false;

            }
            catch
            {
                Ctx.RunOnUiThread(() =>
                {
                    Toast.MakeText(Ctx, clsErrorCode.getErrorMessage(751), ToastLength.Short).Show();
                });

                return false;
            }
        }

    }
}
