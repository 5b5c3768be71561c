/*
 * Builds and toggles dialogs tied to the one activity given at construction. The Create methods
 * only build a dialog and return it without showing it. The matching Set method then shows or
 * dismisses it, and the progress text can be changed while the dialog is open.
 */
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Modelo.DeviceWifi;
using Bralalia.Linkers.Devices;

namespace Bralalia.Principal.Utils
{
    //THIS CLASS WILL BE RESPONSIBLE OF HANDLE DIALOGS
    //THIS IS IMPORTANT BECAUSE DIALOGS HAVE THEIR OWN WINDOW
    //SO YOU NEED TO LIKN THEM WITH THEIR ACTIVITY FOR AVOID EXCEPTIONS 

    public class DialogManager
    {
        //PROPERTIES

        private Activity ActivityContext;

        //CONSTRUCTOR

        public DialogManager(Activity _context)
        {
            ActivityContext = _context;
        }

        //PUBLIC METHODS

        //PROGRESS DIALOG

        public Dialog CreateCustomDialogProgressBar(int resourceDialogId, int resourceTviewId, string progressText, bool cancelable = true)
        {
            // Inflates the given layout and fills its text view, then gives the dialog a
            // transparent window background so only the layout's own drawing shows.
            AlertDialog.Builder builder = new AlertDialog.Builder(ActivityContext);
            View view = ActivityContext.LayoutInflater.Inflate(resourceDialogId, null);
            TextView tvInfo = view.FindViewById<TextView>(resourceTviewId);
            tvInfo.Text = progressText;
            builder.SetView(view);
            AlertDialog builderCreated = builder.Create();
            Drawable transparent = new ColorDrawable(Color.Transparent);
            builderCreated.Window.SetBackgroundDrawable(transparent);
            // The builder is not needed after Create and is disposed here; only the created dialog
            // is returned.
            builder.Dispose();
            builderCreated.SetCancelable(cancelable);
            return builderCreated;
        }

        public Dialog CreateDialogProgressBar(int resourceDialogId, bool cancelable = true)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(ActivityContext);
            // Same as the custom version, but sets the layout by resource id and has no text to
            // fill.
            builder.SetView(resourceDialogId);
            AlertDialog builderCreated = builder.Create();
            Drawable transparent = new ColorDrawable(Color.Transparent);
            builderCreated.Window.SetBackgroundDrawable(transparent);
            builder.Dispose();
            builderCreated.SetCancelable(cancelable);
            return builderCreated;
        }

        public void SetDialogProgressBar(bool show, Dialog dialog)
        {
            if(show)
            {
                dialog.Show();
            }
            else
            {
                dialog.Dismiss();
            }
            
        }

        public void ChangeDialogProgressText(int resourceTviewId, string progressText, Dialog dialog)
        {
            // Looks the text view up inside the dialog itself, so the id must belong to the layout
            // the dialog was built from; a missing id yields null, and setting Text then throws.
            TextView tvInfoProgress = (TextView)dialog.FindViewById(resourceTviewId);
            tvInfoProgress.Text = progressText;
        }

        

        //ALERT DIALOG

        public Dialog CreateMyAlertDialog(string alertText)
        {
            AlertDialog.Builder adBuilder = new AlertDialog.Builder(ActivityContext);
            adBuilder.SetTitle("Bralalia:");
            adBuilder.SetMessage(alertText);
            adBuilder.SetCancelable(true);
            // The handler does nothing, so pressing the button just closes the dialog in the
            // standard AlertDialog way.
            adBuilder.SetNeutralButton("Aceptar", (object senderAlert, DialogClickEventArgs args) =>
            {
                return;
            });
            AlertDialog myAlertDialogBuilder = adBuilder.Create();
            adBuilder.Dispose();
            return myAlertDialogBuilder;
        }

        /// <summary>
        /// Behaves identically to SetDialogProgressBar; either one works on any Dialog.
        /// </summary>
        public void SetMyAlertDialog(bool show, Dialog dialog)
        {
            if (show)
            {
                dialog.Show();
            }
            else
            {
                dialog.Dismiss();
            }
        }
    }
}
