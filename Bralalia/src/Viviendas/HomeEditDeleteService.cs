using Android.Widget;
using Bralalia.Principal.Utils;
using Core.Environment;
using Core.Errors;
using CyviZa.Delete_Home;
using Modelo.Viviendas;
using Activity = Android.App.Activity;

namespace Bralalia.Viviendas
{
    /// <summary>
    /// Deletes the home on the server and, once confirmed, in the local database; then returns to
    /// the home list.
    /// </summary>
    public class HomeEditDeleteService : Android.OS.AsyncTask
    {
        public Activity _context;
        public DialogManager Dm;
        public Android.App.Dialog DialogProgressBar;

        public ViviendasFragmentEditar Fragment;

        public HomeEditDeleteService(Activity context, ViviendasFragmentEditar fragment)
        {
            this._context = context;
            this.Fragment = fragment;
        }

        protected override void OnPreExecute()
        {
            base.OnPreExecute();
            try
            {
                Dm = new DialogManager(_context);
                DialogProgressBar = Dm.CreateDialogProgressBar(Resource.Layout.material_dialog_login, cancelable: true);
                Dm.SetDialogProgressBar(true, DialogProgressBar);
            }
            catch
            {
            }
        }

        protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
        {
            if (Delete_Do(_context))
            {
                _context.RunOnUiThread(() =>
                {
                    // Back to the home list, which reloads the homes from the database.
                    var fm = Fragment.FragmentManager;
                    if (fm.BackStackEntryCount > 0)
                    {
                        fm.PopBackStack();
                    }
                });
            }
            return true;
        }

        protected override void OnPostExecute(Java.Lang.Object result)
        {
            base.OnPostExecute(result);
            cancelProgress();
            this.Dispose();
        }

        protected override void OnCancelled()
        {
            base.OnCancelled();
            cancelProgress();
            this.Dispose();
        }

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

        // Elimina la vivienda en el servidor y, confirmada, en la BD de la app
        public bool Delete_Do(Activity _context)
        {
            try
            {
                using (clsDeleteHome _Delete = new clsDeleteHome())
                {
                    Remote_Data _Result = _Delete.deleteDo(clsEnvironment.Id, clsEnvironment.Pin, Fragment.vivienda.Id_Home);
                    string Message;
                    if (_Result == null)
                    {
                        Message = clsErrorCode.getErrorMessage(752);
                    }
                    else if (!_Result.Ack)
                    {
                        Message = clsErrorCode.getMessage(_Result.Error.Code);
                    }
                    else
                    {
                        ViviendaDatabase.GetDatabase().Eliminar(Fragment.vivienda);
                        _context.RunOnUiThread(() =>
                        {
                            Toast.MakeText(_context, Fragment.GetString(Resource.String.home_successfully_deleted), ToastLength.Long).Show();
                        });
                        return true;
                    }

                    _context.RunOnUiThread(() =>
                    {
                        Toast.MakeText(_context, Message, ToastLength.Long).Show();
                    });
                    return false;
                }
            }
            catch
            {
                _context.RunOnUiThread(() =>
                {
                    Toast.MakeText(_context, clsErrorCode.getErrorMessage(751), ToastLength.Long).Show();
                });
                return false;
            }
        }
    }
}
