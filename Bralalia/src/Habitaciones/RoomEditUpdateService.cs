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
using Bralalia.Habitaciones;
using Bralalia.Linkers.Room.Editar.Update;

namespace Bralalia.Habitaciones
{
    /// <summary>
    /// Sends the edited name, description and alarm to the server in the background and refreshes
    /// the room list on success.
    /// </summary>
    public class RoomEditUpdateService : Android.OS.AsyncTask
    {
        public Activity _context;
        public DialogManager Dm;
        public Android.App.Dialog DialogProgressBar;
        public Android.App.ProgressDialog _progressDialog;

        public HabitacionesFragmentEditar Fragment;

        public RoomEditUpdateService(Activity context, HabitacionesFragmentEditar fragment)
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

        /// <summary>
        /// The result of Update_Do is ignored, so the task always returns true and the screen stays
        /// open after a failure.
        /// </summary>
        protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
        {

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

        /// Evaluar Servicio Consultar Editar

        // Funcion que almacena los datos posteriormente suministrados en la app y los actualiza en la BD
        public bool Update_Do(Activity _context)
        {
            try
            {
                // Builds a new record instead of changing habitacion. The id and home come from
                // the stored room, and the text and switch values are read from the views on this
                // worker thread.
                if (LinkerRoomUpdate.update_Do(new HabitacionTable() {Id_Room = Fragment.habitacion.Id_Room, Name = Fragment.txtNombre.Text, Id_Home = Fragment.habitacion.Id_Home, Description = Fragment.txtDescripcion.Text, Alarm = Fragment.switchAlarma.Checked}))
                {
                    _context.RunOnUiThread(() =>
                    {
                        Toast.MakeText(_context, Fragment.GetString(Resource.String.room_successfully_modified), ToastLength.Long).Show();
                    });
                    List<HabitacionTable> habitacionesList = HabitacionDatabase.GetDatabase().GetAllByVivienda(Fragment.Id_Home, Core.Environment.clsEnvironment.Id).ToList(); //Consultamos los datos nuevos en la BD de la app
                    _context.RunOnUiThread(() => Fragment.adapter.UpdateList(habitacionesList)); //Refrescamos la vista para mostrar en el Data Grid de la vista los datos nuevos de la habitacion
                    return true; //Retornamos que esta todo correcto
                }
                else
                {
                    _context.RunOnUiThread(() =>
                    {
                        Toast.MakeText(_context, LinkerRoomUpdate.Error_Message, ToastLength.Long).Show();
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
