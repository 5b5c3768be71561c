using Android.Widget;
using Bralalia.Principal.Utils;
using Core.Environment;
using Core.Errors;
using CyviZa.Leave_Home;
using Modelo.Viviendas;
using Activity = Android.App.Activity;

namespace Bralalia.Viviendas
{
    /// <summary>
    /// Takes the user Id_User out of the home on the server and, once confirmed, removes the home
    /// from the local database; then returns to the home list.
    /// </summary>
    public class HomeEditLeaveService : Android.OS.AsyncTask
    {
        public Activity _context;
        public DialogManager Dm;
        public Android.App.Dialog DialogProgressBar;

        public ViviendasFragmentEditar Fragment;
        public int Id_User;

        public HomeEditLeaveService(Activity context, ViviendasFragmentEditar fragment, int Id_User)
        {
            this._context = context;
            this.Fragment = fragment;
            this.Id_User = Id_User;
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
            if (Leave_Do(_context))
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

        // Desvincula al usuario de la vivienda en el servidor y, confirmado, la quita de la BD de la app
        public bool Leave_Do(Activity _context)
        {
            try
            {
                using (LeaveHome _Leave = new LeaveHome())
                {
                    Remote_Data _Result = _Leave.leaveDo(clsEnvironment.Id, clsEnvironment.Pin, Fragment.vivienda.Id_Home, Id_User);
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
                            Toast.MakeText(_context, Fragment.GetString(Resource.String.home_successfully_left), ToastLength.Long).Show();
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
