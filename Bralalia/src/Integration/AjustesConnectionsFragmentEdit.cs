/*
 * Shows the name, description and support URL of one connection and offers to delete it. The
 * connection and the list adapter arrive through the constructor from
 * AjustesConnectionsFragmentPrincipal. OnCreateView fills the views, sets the activity title and
 * inflates the bottom menu, and OnDestroy removes group z from that menu. A delete tap checks
 * connectivity and asks for confirmation; on yes it starts ConnectionDeleteService, which calls
 * the API, refreshes the adapter and pops this screen off the back stack.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using Bralalia.Comunicaciones;
using Bralalia.Integration.Utils;
using Bralalia.Principal.Utils;
using CyviZa.OAuth2.Get_Connections;
using Core.Errors;
using static Bralalia.Principal.Utils.DialogManager;
using AndroidX.Legacy.App;
using System;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Bralalia.Integration
{
    /// <summary>
    /// AjustesIntegrationFragmentPrincipal forwards the bottom-toolbar clicks it does not handle to
    /// the fragment in containerIntegration through IToolBarListener, which is how this screen
    /// receives them.
    /// </summary>
    public class AjustesConnectionsFragmentEdit : Fragment, IToolBarListener
    {
        public TextView TviewTitle;
        public TextView TviewDescription;
        public TextView TviewUrl;
        /// <summary>
        /// Kept public so ConnectionDeleteService can refresh the list with new server data after a
        /// deletion.
        /// </summary>
        public ConnectionAdaptadorRecycler adapter;

        private Connection Connection;
        private Activity activity;
        private View view;

        public DrawerActivityPrincipal MainActivity;

        /// <summary>
        /// Empty constructor for the system to rebuild the fragment; a fragment built this way has
        /// a null Connection, so OnCreateView shows no connection data.
        /// </summary>
        public AjustesConnectionsFragmentEdit() { }

        public AjustesConnectionsFragmentEdit(ConnectionAdaptadorRecycler adapter, Connection connection)
        {
            this.adapter = adapter;
            Connection = connection;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            view = inflater.Inflate(Resource.Layout.fragment_integration_connection_edit, container, false);

            init(view);

            // With a null Connection the title is set to null instead of throwing.
            Activity.Title = Connection?.Connection_Name;

            // InitBottomToolBar also sets MainActivity, which OnDestroy needs in order to remove
            // the menu group.
            InitBottomToolBar(Resource.Menu.ajustesConnectionsBottomMenu);

            return view;
        }

        public override void OnAttach(Context activity)
        {
            base.OnAttach(activity);

            // The stored activity is what deleteDo passes to ConnectionDeleteService for its
            // dialogs, toasts and UI-thread calls.
            this.activity = (Activity)activity;
        }

        public override void OnDestroy()
        {
            //Ejecutar al cambiar de fragmento
            try
            {
                base.OnDestroy();

                // If MainActivity was never set, this line throws, the catch swallows the
                // exception and Dispose is skipped.
                MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.z);

                Dispose();                
            }
            catch { }
        }

        /// <summary>
        /// Only the deleteConnection item is handled; any other item id is ignored.
        /// </summary>
        public void ToolbarBottom_MenuItemClick(object sender, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e)
        {
            //Si se ha pulsado la opción de eliminar la conexión
            if (e.Item.ItemId == Resource.Id.deleteConnection)
            {
                try { DeleteConnection(); }
                catch { }
            }
        }

        private void DeleteConnection()
        {
            //Se comprueban las comunicaciones
            ComunicacionesClase.ComprobarComunicaciones();

            // When offline, no dialog appears, only the connection error toast.
            if (ComunicacionesClase.isConexion() == true)
            {
                //Se muestra el dialogo de confirmación para eliminar la conexión
                AlertDialog.Builder alertDiag = new AlertDialog.Builder(Activity);
                alertDiag.SetTitle("Bralalia Compact:");
                alertDiag.SetMessage(GetString(Resource.String.Question_DeleteConnection));
                alertDiag.SetCancelable(true);
                // The dialog is cancelable, so dismissing it without pressing a button runs
                // neither callback.
                alertDiag.SetPositiveButton(GetString(Resource.String.TXT_BTN_SI), delegate
                {
                    //Se elimina la conexión
                    deleteDo();
                });
                alertDiag.SetNegativeButton(GetString(Resource.String.TXT_BTN_NO), delegate
                {
                    //Se cancela la operación
                    cancelOp();
                });
                alertDiag.Create().Show();
            }
            else { Toast.MakeText(Activity, clsErrorCode.getErrorMessage(clsErrorCode.CODIGO_ERROR_CONEXION), ToastLength.Long).Show(); }
        }

        /// <summary>
        /// Función para cancelar la operación
        /// </summary>
        /// <returns></returns>
        private bool cancelOp()
        {
            // The return value only reports whether the toast could be shown; the dialog callback
            // discards it.
            try
            {
                Toast.MakeText(Activity, clsErrorCode.getErrorMessage(clsErrorCode.CODIGO_ERROR_OPERACION_CANCELADA), ToastLength.Long).Show();
                return true;
            }
            catch { return false; }
        }

        private void deleteDo()
        {
            ConnectionDeleteService new_Thread = new ConnectionDeleteService(activity, this, Connection);
            // The thread-pool executor lets the task run alongside other AsyncTasks; if that call
            // throws, Execute starts it on the default serial executor instead.
            try { new_Thread.ExecuteOnExecutor(AsyncTask.ThreadPoolExecutor); }
            catch { new_Thread.Execute(); }
            
        }

        private void init(View view)
        {
            // A null Connection makes the first text assignment throw; the exception is logged and
            // the views keep their layout text.
            try
            {
                //Se inicializan las variables
                TviewTitle = view.FindViewById<TextView>(Resource.Id.conectionTitle);
                TviewDescription = view.FindViewById<TextView>(Resource.Id.conectionDescription);
                TviewUrl = view.FindViewById<TextView>(Resource.Id.conectionUrl);

                //Se introducen los datos en las variables
                TviewTitle.Text = Connection.Connection_Name;
                TviewDescription.Text = Connection.Description;
                TviewUrl.Text = Connection.Support_Url;
            }
            catch (Exception ex) { Console.WriteLine(ex.ToString()); }
        }

        /// <summary>
        /// The cast throws unless the fragment lives in a DrawerActivityPrincipal, and a menuId of
        /// 0 inflates nothing.
        /// </summary>
        private void InitBottomToolBar(int menuId = 0)
        {
            //Se obtiene el DrawerActivityPrincipal
            MainActivity = (DrawerActivityPrincipal)Activity;

            //Se comprueba que el menú no está vacío o inicializado a 0
            if (menuId != 0)
            {
                //Se infla el menú pasado por parámetro
                MainActivity.BottomToolbar.InflateMenu(menuId);
            }
        }

        /// <summary>
        /// Releases the Java wrappers of the three TextViews, clears the fields and then asks the
        /// collector to run. Each block swallows its own exceptions, so a failure in one block does
        /// not stop the next.
        /// </summary>
        public void Dispose()
        {
            //Se inicializa el recolector de basura
            try
            {
                try
                {
                    TviewTitle.Dispose();
                    TviewDescription.Dispose();
                    TviewUrl.Dispose();
                }
                catch { }

                //Se quitan las variables de memoria
                try
                {
                    TviewTitle.Dispose();
                    TviewDescription.Dispose();
                    TviewUrl.Dispose();

                    TviewTitle = null;
                    TviewDescription = null;
                    TviewUrl = null;
                }
                catch { }

                GC.Collect();
            }
            catch { }
        }
    }
}
