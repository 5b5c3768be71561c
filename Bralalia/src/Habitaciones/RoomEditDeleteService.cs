using Android.OS;
using Android.Util;
using Android.Content;
using Android.Widget;
using Android.Views;
using Bralalia.Principal.Utils;
using Modelo.Habitaciones;

using Core.Errors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Activity = Android.App.Activity;
using Bralalia.Linkers.Room.Editar.Delete;
using Bralalia.Comunicaciones;

using Bralalia.Habitaciones;

namespace Bralalia.Habitaciones
{
    /// <summary>
    /// Deletes the room on the server in the background. On success it refreshes the list and pops
    /// the edit screen.
    /// </summary>
    public class RoomEditDeleteService : Android.OS.AsyncTask
    {
        public Activity _context;
        public DialogManager Dm;
        public Android.App.Dialog DialogProgressBar;
        public Android.App.ProgressDialog _progressDialog;

        public HabitacionesFragmentEditar Fragment;

        public RoomEditDeleteService(Activity context, HabitacionesFragmentEditar fragment)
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
            // Runs on a worker thread. Toasts, the adapter refresh and the back-stack pop that
            // follows are posted through RunOnUiThread.
            Delete_Do(_context);

            // Una vez realizada la realizacion de la eliminacion de la habitacion, compruebo si hay pila para volver atras
            _context.RunOnUiThread(() =>
            {
                var fm = Fragment.FragmentManager; // Instancio una variable fm de tipo FragmentManager "conectado" con el de el Fragment actual
                var tx = fm.BeginTransaction(); // Tambien posteriormente instancio otra variable tx de tipo FragmentTransaction "conectado" con el di fm
                // Pops only when there is something on the stack, so the back stack is never
                // empty-popped. The pop runs whether or not the delete succeeded, because Delete_Do's
                // result is ignored.
                if (fm.BackStackEntryCount > 0) // Si la variable fm (el FragmentManager del Fragment actual), lo apilado en la pila es mayor a 0
                {
                    // Enotnces, hago la transaccion en la que retrocedo en la pila de la pantalla, y me meto en el anterior
                    fm.PopBackStack();
                    tx.Commit();
                }
            });

            return true;
        }

        protected override void OnPostExecute(Java.Lang.Object result)
        {
            base.OnPostExecute(result);
            // Llamo al método para cerrar el ProgressDialog
            cancelProgress();
            // Disposes the task once the dialog has been closed.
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
                // Returns false instead of throwing when the dialog was never created.
                Dm.SetDialogProgressBar(false, DialogProgressBar);
                DialogProgressBar.Dispose();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// Evaluar Servicio Eliminar

        // Funcion que elimina en la BD la habitacion suministrada en la app
        public bool Delete_Do(Activity _context)
        {
            try
            {
                if (LinkerRoomDelete.deleteDo(Fragment.habitacion))
                {
                    _context.RunOnUiThread(() =>
                    {
                        Toast.MakeText(_context, Fragment.GetString(Resource.String.room_successfully_deleted), ToastLength.Long).Show();
                    });
                    // Reloads the rooms from the app's local database, not from the server
                    // response.
                    List<HabitacionTable> habitacionesList = HabitacionDatabase.GetDatabase().GetAllByVivienda(Fragment.Id_Home, Core.Environment.clsEnvironment.Id).ToList(); //Consultamos los datos nuevos en la BD de la app
                    _context.RunOnUiThread(() => Fragment.adapter.UpdateList(habitacionesList)); //Refrescamos la vista para mostrar en el Data Grid de la vista los datos nuevos de la habitacion
                    return true; //Retornamos que esta todo correcto
                }
                else
                {
                    _context.RunOnUiThread(() =>
                    {
                        // Shows the linker's own error text when the server refuses.
                        Toast.MakeText(_context, LinkerRoomDelete.Error_Message, ToastLength.Long).Show();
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
    }
}
