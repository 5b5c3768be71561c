/*
 * Deletes one connection off the UI thread while a loading dialog is shown. OnPreExecute opens the
 * dialog on the UI thread. DoInBackground calls the delete API through Delete_Do, refreshes the
 * list and posts a back-stack pop, and OnPostExecute or OnCancelled then closes the dialog and
 * disposes the task. AjustesConnectionsFragmentEdit supplies the activity, connection and edit
 * fragment that all these steps share.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Bralalia.Linkers.OAuth2;
using Bralalia.Principal.Utils;
using CyviZa.OAuth2.Get_Connections;
using Core.Errors;

namespace Bralalia.Integration
{
    public class ConnectionDeleteService : AsyncTask
    {
        public Activity _context;
        public DialogManager Dm;
        public Dialog DialogProgressBar;
        public ProgressDialog _progressDialog;

        public Connection Connection;
        public AjustesConnectionsFragmentEdit Fragment;

        public ConnectionDeleteService(Activity context, AjustesConnectionsFragmentEdit fragment, Connection connection)
        {
            _context = context;
            Connection = connection;
            Fragment = fragment;
        }

        /// <summary>
        /// Shows a loading dialog. The fallback branch creates _progressDialog first.
        /// </summary>
        protected override void OnPreExecute()
        {
            base.OnPreExecute();
            //Se configura el dialogo con la pantalla de carga
            try
            {
                // DialogManager builds and shows the progress dialog; if that throws, the catch
                // builds a ProgressDialog instead.
                Dm = new DialogManager(_context);
                DialogProgressBar = Dm.CreateDialogProgressBar(Resource.Layout.layout_connection_progress_load, true);
                Dm.SetDialogProgressBar(true, DialogProgressBar);
            }
            catch
            {
                _progressDialog = new ProgressDialog(_context);
                _progressDialog.Window.SetBackgroundDrawable(_context.Resources.GetDrawable(Resource.Drawable.progress_dialog_drawable));
                _progressDialog.SetContentView(Resource.Layout.load_progress);
                _progressDialog.SetCancelable(true);
            }
        }

        protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
        {
            // The result of Delete_Do is not checked, so the edit screen is popped whether or not
            // the deletion succeeded.
            Delete_Do(_context);

            // Fragment transactions and the back stack must be changed on the UI thread, so the
            // pop is posted from this worker thread.
            _context.RunOnUiThread(() =>
            {
                AndroidX.Fragment.App.FragmentManager mgr = Fragment.FragmentManager;
                AndroidX.Fragment.App.FragmentTransaction trans = mgr.BeginTransaction();
                // The entry popped is the one added when the edit screen was opened; with an empty
                // back stack nothing is popped.
                if (mgr.BackStackEntryCount > 0)
                {
                    mgr.PopBackStack();
                    trans.Commit();
                }
            });

            // The result is boxed into a Java object, and OnPostExecute does not read it.
            return true;
        }

        protected override void OnPostExecute(Java.Lang.Object result)
        {
            base.OnPostExecute(result);
            // Runs on the UI thread after the work is done; the dialog is closed before the task's
            // Java peer is released.
            cancelProgress();
            Dispose();
        }

        protected override void OnCancelled()
        {
            base.OnCancelled();
            cancelProgress();
            Dispose();
        }

        /// <summary>
        /// Función para cerrar la pantalla de carga
        /// </summary>
        /// <returns>Resultado de la operación</returns>
        private bool cancelProgress()
        {
            // Returns false if closing or releasing the dialog throws, for example when
            // DialogProgressBar was never created.
            try
            {
                //Se cierra el dialogo en cuestión
                Dm.SetDialogProgressBar(false, DialogProgressBar);
                DialogProgressBar.Dispose();

                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Función para eliminar la conexión
        /// </summary>
        /// <param name="_context">Actividad</param>
        /// <returns>Resultado de la operación</returns>
        public bool Delete_Do(Activity _context)
        {
            //Manejador de errores
            try
            {
                //Se hace la petición a la API de eliminación de conexiones
                if (LinkerDeleteConnection.delete_do(Connection.Authorization_Code))
                {
                    //Se muestra un toast en la UI
                    _context.RunOnUiThread(() =>
                        Toast.MakeText(this._context, Fragment.GetString(Resource.String.Information_DeleteConnection), ToastLength.Long).Show()
                    );
                    // Refreshes the list the connection was picked from, as the rooms' delete does.
                    if (LinkerGetConnection.get_do())
                        _context.RunOnUiThread(() => Fragment.adapter.UpdateList(LinkerGetConnection.Data.Connection_Data ?? new Connection[0]));

                    // Every toast and list update here is posted to the UI thread because this
                    // method runs on the worker thread; unlike the list screen, a null server list
                    // becomes an empty list here, with no placeholder.
                    return true;
                }
                else
                {
                    // A refused deletion shows the linker's error message and leaves the list
                    // unchanged.
                    _context.RunOnUiThread(() =>
                        Toast.MakeText(this._context, LinkerDeleteConnection.Error_Message, ToastLength.Long).Show()
                    );
                    return false;
                }
            }
            catch
            {
                // Any exception, such as one from a null Connection, ends in the connections
                // initialization error toast.
                _context.RunOnUiThread(() =>
                    Toast.MakeText(this._context, clsErrorCode.getErrorMessage(clsErrorCode.CODIGO_ERROR_INICIALIZANDO_CONEXIONES), ToastLength.Long).Show()
                );
                return false;
            }
        }
    }
}
