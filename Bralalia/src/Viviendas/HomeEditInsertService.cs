using Android.Widget;
using Bralalia.Linkers.Login;
using Bralalia.Principal.Utils;
using Core.Environment;
using Core.Errors;
using CyviZa.Create_Home;
using Modelo.Viviendas;
using Activity = Android.App.Activity;

namespace Bralalia.Viviendas
{
    /// <summary>
    /// Creates a new home on the server and in the local database, then runs the general update
    /// and returns to the previous screen (the home list, or the linking assistant when
    /// Vinculation is 1).
    /// </summary>
    public class HomeEditInsertService : Android.OS.AsyncTask
    {
        public Activity _context;
        public DialogManager Dm;
        public Android.App.Dialog DialogProgressBar;

        public ViviendasFragmentInsertar Fragment;
        public int Vinculation;

        public HomeEditInsertService(Activity context, ViviendasFragmentInsertar fragment, int vinculation)
        {
            this._context = context;
            this.Fragment = fragment;
            this.Vinculation = vinculation;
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
            // The update and the return run only when the home was created, so a failed insert
            // leaves the name on screen to try again.
            if (Insert_Do(_context))
            {
                Update_Do(_context);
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

        // Crea la vivienda en el servidor y, confirmada, la inserta en la BD de la app
        public bool Insert_Do(Activity _context)
        {
            try
            {
                string Name = Fragment.txtHomeName.Text;
                if (!Fragment.isValid(Name))
                {
                    _context.RunOnUiThread(() =>
                    {
                        Toast.MakeText(_context, clsErrorCode.getErrorMessage(751), ToastLength.Long).Show();
                    });
                    return false;
                }

                using (clsCreateHome _Create = new clsCreateHome())
                {
                    Remote_Data _Result = _Create.createDo(clsEnvironment.Id, clsEnvironment.Pin, Name.Trim());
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
                        ViviendaDatabase.GetDatabase().Insertar(new ViviendaTable()
                        {
                            Id_Home = _Result.Id_Home,
                            Id_User = clsEnvironment.Id,
                            Name = Name.Trim(),
                            Active = false,
                            HomeKey = _Result.HomeKey,
                            HexaToken = _Result.MasterKey
                        });
                        _context.RunOnUiThread(() =>
                        {
                            Toast.MakeText(_context, Fragment.GetString(Resource.String.home_inserted_successfully), ToastLength.Long).Show();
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

        public bool Update_Do(Activity _context)
        {
            try
            {
                // The general update reloads homes, rooms and windows from the server, so the new
                // home is listed with the server's data.
                LinkerUpdateService.update_Do(_context);
                clsEnvironment.LOCK_ECOSYSTEM = true;

                _context.RunOnUiThread(() =>
                {
                    // Back to the previous screen; the home list reloads the homes from the database.
                    var fm = Fragment.FragmentManager;
                    if (fm.BackStackEntryCount > 0)
                    {
                        fm.PopBackStack();
                    }
                });
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
