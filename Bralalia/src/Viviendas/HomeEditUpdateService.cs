using Android.Widget;
using Bralalia.Principal.Utils;
using Core.Environment;
using Core.Errors;
using CyviZa.Update_Home;
using Modelo.Viviendas;
using Activity = Android.App.Activity;

namespace Bralalia.Viviendas
{
    /// <summary>
    /// Sends the edited name and description of the home to the server and, once confirmed, saves
    /// them locally and returns to the refreshed home list. When Checked, the home becomes the
    /// active home of the session.
    /// </summary>
    public class HomeEditUpdateService : Android.OS.AsyncTask
    {
        public Activity _context;
        public DialogManager Dm;
        public Android.App.Dialog DialogProgressBar;

        public ViviendasFragmentEditar Fragment;
        public bool Checked;

        public HomeEditUpdateService(Activity context, ViviendasFragmentEditar fragment, bool isChecked)
        {
            this._context = context;
            this.Fragment = fragment;
            this.Checked = isChecked;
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
            if (Update_Do(_context))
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

        // Actualiza la vivienda en el servidor y, confirmada, en la BD de la app
        public bool Update_Do(Activity _context)
        {
            try
            {
                ViviendaTable vivienda = Fragment.vivienda;
                string Name = Fragment.txtNombre.Text;
                string Description = Fragment.txtDescripcion.Text;

                using (clsUpdateHome _Update = new clsUpdateHome())
                {
                    Remote_Data _Result = _Update.updateDo(clsEnvironment.Id, clsEnvironment.Pin, vivienda.Id_Home, Name, Description);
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
                        vivienda.Name = Name;
                        vivienda.Description = Description;
                        if (Checked)
                        {
                            setActiveHome(vivienda);
                        }
                        ViviendaDatabase.GetDatabase().Actualizar(vivienda);

                        _context.RunOnUiThread(() =>
                        {
                            Toast.MakeText(_context, Fragment.GetString(Resource.String.home_successfully_modified), ToastLength.Long).Show();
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

        /// <summary>
        /// Only one home is active: the others are marked inactive and the session takes this
        /// home's id and keys.
        /// </summary>
        private void setActiveHome(ViviendaTable vivienda)
        {
            foreach (ViviendaTable home in ViviendaDatabase.GetDatabase().GetAll())
            {
                if (home.Active && home.Id_Home != vivienda.Id_Home)
                {
                    home.Active = false;
                    ViviendaDatabase.GetDatabase().Actualizar(home);
                }
            }
            vivienda.Active = true;
            clsEnvironment.Home = vivienda.Id_Home;
            clsEnvironment.HomeToken = vivienda.HomeKey;
            clsEnvironment.HexaToken = vivienda.HexaToken;
        }
    }
}
