using Android.OS;
using Android.Util;
using Android.Content;
using Android.Widget;
using Android.Views;
using Bralalia.Principal.Utils;
using Modelo.Habitaciones;
using Core.Errors;
using System;
using System.Text;
using Activity = Android.App.Activity;
using Bralalia.Linkers.Habitaciones.Insertar;
using Bralalia.Linkers.Login;
using Core.Environment;

namespace Bralalia.Habitaciones
{
    /// <summary>
    /// Inserts a new room, then runs the general update and returns to the previous screen.
    /// </summary>
    public class RoomEditInsertService : Android.OS.AsyncTask
    {
        public Activity _context;
        public DialogManager Dm;
        public Android.App.Dialog DialogProgressBar;
        public Android.App.ProgressDialog _progressDialog;
        
        public HabitacionesFragmentInsertar Fragment;

        public RoomEditInsertService(Activity context, HabitacionesFragmentInsertar fragment)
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
                this._progressDialog = new Android.App.ProgressDialog(_context);
                this._progressDialog.Window.SetBackgroundDrawable(_context.Resources.GetDrawable(Resource.Drawable.cuadrado_redondo_borde_azul2));
                this._progressDialog.SetContentView(Resource.Layout.dialog_progress_bar);
                this._progressDialog.SetCancelable(true); // Le digo que se pueda cancelar
            }

        }

        protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
        {

            Insert_Do(_context);
            // Runs even when Insert_Do fails, so the update and the back-stack pop always happen.
            Update_Do(_context);

            return true;
        }

        protected override void OnPostExecute(Java.Lang.Object result)
        {
            base.OnPostExecute(result);
            // Llamo al método para cerrar el ProgressDialog
            cancelProgress();
            this.Dispose();
        }

        protected override void OnCancelled()
        {
            base.OnCancelled();
            // Llamo al método para cerrar el ProgressDialog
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



        /// Evaluar Servicio Actualizar




        // Funcion que almacena los datos posteriormente suministrados en la app y los inserta en la BD
        public bool Insert_Do(Activity _context)
        {
            try
            {
                // Only the name and the description are sent. The home is not passed in this call.
                if (LinkerRoomInsertar.insertDo(Fragment.txtNombre.Text, Fragment.txtDescripcion.Text))
                {
                    _context.RunOnUiThread(() =>
                    {
                        Toast.MakeText(_context, Fragment.GetString(Resource.String.room_inserted_successfully), ToastLength.Long).Show();
                    });
                    return true; //Retornamos que esta todo correcto
                }
                else
                {
                    _context.RunOnUiThread(() =>
                    {
                        Toast.MakeText(_context, LinkerRoomInsertar.Error_Message, ToastLength.Long).Show();
                    });
                    return false;
                }
            }
            catch // Si ha habido fallo, retorno un false con un mensaje personalizado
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
                // Sets LOCK_ECOSYSTEM only after update_Do returns without throwing. An exception
                // skips both the lock and the pop.
                LinkerUpdateService.update_Do(_context);
                clsEnvironment.LOCK_ECOSYSTEM = true;

                // Una vez realizada la insercion de la habitacion, compruebo si hay pila para volver atras
                _context.RunOnUiThread(() =>
                {
                    var fm = Fragment.FragmentManager; // Instancio una variable fm de tipo FragmentManager "conectado" con el de el Fragment actual
                    var tx = fm.BeginTransaction(); // Tambien posteriormente instancio otra variable tx de tipo FragmentTransaction "conectado" con el di fm
                    if (fm.BackStackEntryCount > 0) // Si la variable fm (el FragmentManager del Fragment actual), lo apilado en la pila es mayor a 0
                    {
                        // Enotnces, hago la transaccion en la que retrocedo en la pila de la pantalla, y me meto en el anterior
                        fm.PopBackStack();
                        // Commits an empty transaction. The navigation itself is done by PopBackStack.
                        tx.Commit();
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
