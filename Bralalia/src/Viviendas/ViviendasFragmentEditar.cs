/*
 * Edits one home passed in as JSON. It fills the name, description and two switches from local
 * tables, adds save, leave and delete items to the host activity's bottom toolbar and starts the
 * matching background service for each item. OnCreateView must call init before setting the title
 * and the toolbar, because init deserializes the home and finds the views. InitBottomToolBar must
 * also run before DisscardAssociates, which reads the MainActivity set there. The active switch
 * only records its state in CHECKED for the update service, while the reverse switch writes
 * straight to the local control table.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Gms.Tasks;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.App;
using AndroidX.Fragment.App;
using Bralalia.Comunicaciones;
using Bralalia.Principal;
using Bralalia.Principal.Services;
using Core.Environment;
using Core.Errors;
using Modelo.Associates;
using Modelo.Control_Configuration;
using Modelo.Viviendas;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Bralalia.Viviendas
{
    public class ViviendasFragmentEditar : AndroidX.Fragment.App.Fragment, IToolBarListener
    {
        public EditText txtNombre;
        public EditText txtDescripcion;
        public Switch swtActiveHome;
        public Switch swtReverseHome;
        public ViviendaTable vivienda;
        public ArrayAdapter<ViviendaTable> adapter;

        Activity activity;

        /// <summary>
        /// Value handed to HomeEditUpdateService on save. It changes only when the user flips
        /// swtActiveHome, because init sets the switch before subscribing; until then it stays
        /// false whatever the switch shows.
        /// </summary>
        private bool CHECKED;

        public DrawerFrameLayout sifl;
        public RelativeLayout NavItemAlarm;
        public TextView TxtItemAlarms;
        public RelativeLayout NavItemInt;
        public TextView TxtItemInt;

        public DrawerActivityPrincipal MainActivity;

        /// <summary>
        /// This is built when the fragment is created from the user in clsEnvironment. init then
        /// sets Id_Home to the home being edited, so the reverse switch acts on that home.
        /// </summary>
        public ControlTable ReverseTable = new ControlTable()
        {
            Id_Home = clsEnvironment.Home,
            Id_User = clsEnvironment.Id
        };

        /// <summary>
        /// Ids of the three bottom-toolbar items this fragment handles. They are filled in init and
        /// used to probe for and remove those items.
        /// </summary>
        public List<int> IdMenuItemList = new List<int>();

        /// <summary>
        /// The adapter field is only stored by these constructors and is not read anywhere in this
        /// class.
        /// </summary>
        public ViviendasFragmentEditar()
        {
            this.adapter = null;
        }
        public ViviendasFragmentEditar(ArrayAdapter<ViviendaTable> adapter)
        {
            this.adapter = adapter;
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                base.OnCreateView(inflater, container, savedInstanceState);

                View view = inflater.Inflate(Resource.Layout.act_00007Ediccion, container, false);

                HasOptionsMenu = true;
                init(view);
                // Needs vivienda, which init has just deserialized.
                Activity.Title = vivienda.Name;
                // Also sets MainActivity, which DisscardAssociates and the toolbar cleanup in
                // OnDestroy depend on.
                InitBottomToolBar(Resource.Menu.MenuToolbarBottomAccountViviendaEdit);
                DisscardAssociates();
                return view;
            }
            catch
            {
                // On any failure no view is returned.
                return null;
            }
        }

        //Recupera el activity al que se adjunta el fragment
        public override void OnAttach(Context activity)
        {
            base.OnAttach(activity);
            // Stored for the background services and some toasts, which take this context, while
            // the dialogs and title use the Activity property.
            this.activity = (Activity)activity;
        }

        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();

                // The items and the group are removed only when CheckNenuItemsNoNull reports that
                // the items are present.
                if (CheckNenuItemsNoNull())
                {
                    RemoveItemsBottomToolbar();
                    MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.menuGroupViviendaEditar);
                }

                // Detaches the switch handlers and disposes the text fields; any exception in the
                // teardown is swallowed by the surrounding catch.
                Dispose();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Each action is wrapped in its own try so that no exception escapes the click handler.
        /// Ids not listed here are ignored.
        /// </summary>
        public void ToolbarBottom_MenuItemClick(object seder, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e)
        {
            switch (e.Item.ItemId)
            {
                case Resource.Id.actDesvincularseCas:
                    try
                    {
                        LeaveHome();
                    }
                    catch
                    {
                    }
                    break;

                case Resource.Id.actEliminarPerVoG:
                    try
                    {
                        DeleteHome();
                    }
                    catch
                    {
                    }
                    break;

                case Resource.Id.actSaveMenuItem:
                    try
                    {
                        SaveHome();
                    }
                    catch
                    {
                    }
                    break;
            }
        }

        /// <summary>
        /// Evento asigando por el swtActiveHome
        /// Guarda si la vivienda debe quedar activa
        /// </summary>
        private void SwtActiveHome_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            try
            {
                if (e.IsChecked)
                {
                    CHECKED = true;
                }
                else
                {
                    CHECKED = false;
                }
            }
            catch
            {
                CHECKED = false;
                Switch sw = (Switch)sender;
                sw.Checked = true;
                sw.Activated = true;
                sw.RefreshDrawableState();
                sw.BuildDrawingCache();
            }
        }

        /// <summary>
        /// Checking the switch inserts ReverseTable, for the current user and this home, into the
        /// local control table, and unchecking deletes it. Nothing is sent through a service here.
        /// </summary>
        private void SwtReverseHome_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            try
            {
                if (e.IsChecked)
                {
                    ControlDatabase.GetDatabase().Insertar(ReverseTable);
                    System.Console.WriteLine($"reverse insertado:{ControlDatabase.GetDatabase().Existe(clsEnvironment.Id, clsEnvironment.Home)}");
                }
                else
                {
                    ControlDatabase.GetDatabase().Eliminar(ReverseTable);
                    System.Console.WriteLine($"reverse en DB?:{ControlDatabase.GetDatabase().Existe(clsEnvironment.Id, clsEnvironment.Home)}");
                }
            }
            catch
            {
                Switch sw = (Switch)sender;
                sw.Checked = true;
                sw.Activated = true;
                sw.RefreshDrawableState();
                sw.BuildDrawingCache();
            }
        }

        private void LeaveHome()
        {
            // Only the positive button goes on to LeaveDo. The negative button shows the cancel
            // toast, and dismissing the cancelable dialog does nothing.
            AlertDialog.Builder alert = new AlertDialog.Builder(Activity);
            alert.SetTitle("Bralalia:");
            alert.SetMessage(GetString(Resource.String.act01006));
            alert.SetCancelable(true);
            alert.SetPositiveButton(this.GetString(Resource.String.text69), (senderAlert, args) =>
                           {
                               LeaveDo();
                           });
            alert.SetNegativeButton(this.GetString(Resource.String.text66), (senderAlert, args) =>
                         {
                             CancelOp();
                         });
            Dialog dialog = alert.Create();
            dialog.Show();
        }

        private void DeleteHome()
        {
            // Same confirmation flow as LeaveHome, but the positive button leads to DeleteDo.
            AlertDialog.Builder alert = new AlertDialog.Builder(Activity);
            alert.SetTitle("Bralalia:");
            alert.SetMessage(GetString(Resource.String.act01007));
            alert.SetCancelable(true);
            alert.SetPositiveButton(this.GetString(Resource.String.text69), (senderAlert, args) =>
            {
                DeleteDo();
            });
            alert.SetNegativeButton(this.GetString(Resource.String.text66), (senderAlert, args) =>
            {
                CancelOp();
            });
            Dialog dialog = alert.Create();
            dialog.Show();
        }

        private void SaveHome()
        {
            //Comprobamos las comunicaciones
            ComunicacionesClase.ComprobarComunicaciones();
            //Si hay conexion
            if (ComunicacionesClase.isConexion())
            {
                // The fragment is passed to the service together with CHECKED, the last state the
                // user set on the active switch.
                HomeEditUpdateService hu = new HomeEditUpdateService(activity, this, CHECKED);
                try
                {
                    // If the thread-pool call throws, the same task is started again with Execute
                    // on the default executor; the delete, leave and insert services use the same
                    // fallback.
                    hu.ExecuteOnExecutor(AsyncTask.ThreadPoolExecutor);
                }
                catch
                {
                    hu.Execute();
                }
            }
            else
            {
                // Error 755 is shown by each network action in these fragments whenever isConexion
                // is false after ComprobarComunicaciones.
                Toast.MakeText(Activity, clsErrorCode.getErrorMessage(755), ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Aqui nos metemos si decidimos que somos administradores de la vivienda
        /// y nos queremos cargar la vivienda
        /// </summary>
        private void DeleteDo()
        {
            try
            {
                // Eliminamos los permisos de vivienda y la de viviendas
                //Y actualizamos la vista
                if (!swtActiveHome.Checked)
                {
                    //Comprobamos las comunicaciones
                    ComunicacionesClase.ComprobarComunicaciones();
                    //Si hay conexion
                    if (ComunicacionesClase.isConexion())
                    {
                        HomeEditDeleteService hd = new HomeEditDeleteService(activity, this);
                        try
                        {
                            hd.ExecuteOnExecutor(AsyncTask.ThreadPoolExecutor);
                        }
                        catch
                        {
                            hd.Execute();
                        }
                    }
                    else
                    {
                        Toast.MakeText(Activity, clsErrorCode.getErrorMessage(755), ToastLength.Long).Show();
                    }
                }
                else
                {
                    Toast.MakeText(activity, clsErrorCode.getErrorMessage(793), ToastLength.Long).Show();
                }
            }
            catch
            {
                // Any exception from the connectivity check or from creating or starting the
                // service shows error 751.
                Toast.MakeText(activity, clsErrorCode.getErrorMessage(751), ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Aqui nos metemos si decidimos que no somos administradores y nos queremos
        /// desvincular de esa vivienda
        /// </summary>
        private void LeaveDo()
        {
            try
            {
                //Simplemente eliminamos los permisos de la vivienda
                if (!swtActiveHome.Checked)
                {
                    ComunicacionesClase.ComprobarComunicaciones();
                    if (ComunicacionesClase.isConexion())
                    {
                        // Leaving passes the current user id from clsEnvironment, whereas deleting
                        // passes only the activity and the fragment.
                        HomeEditLeaveService hl = new HomeEditLeaveService(activity, this, clsEnvironment.Id);
                        try
                        {
                            hl.ExecuteOnExecutor(AsyncTask.ThreadPoolExecutor);
                        }
                        catch
                        {
                            hl.Execute();
                        }
                    }
                    else
                    {
                        Toast.MakeText(Activity, clsErrorCode.getErrorMessage(755), ToastLength.Long).Show();
                    }
                }
                else
                {
                    Toast.MakeText(activity, clsErrorCode.getErrorMessage(793), ToastLength.Long).Show();
                }
            }
            catch
            {
                Toast.MakeText(activity, clsErrorCode.getErrorMessage(751), ToastLength.Long).Show();
            }
        }
        /// <summary>
        /// Shows message 759 and reports whether the toast could be shown. Both dialog negative
        /// buttons ignore the result.
        /// </summary>
        private bool CancelOp()
        {
            try
            {
                Toast.MakeText(Activity, clsErrorCode.getErrorMessage(759), ToastLength.Long).Show();
                return true;
            }
            catch
            {
                return false;
            }

        }
        /// <summary>
        /// Deserializes the home from the "vivienda" argument that the list fragments write, points
        /// ReverseTable at that home and binds the drawer and form views.
        /// </summary>
        private void init(View view)
        {
            // A missing argument makes this throw, and OnCreateView's catch then returns no view.
            vivienda = JsonConvert.DeserializeObject<ViviendaTable>(Arguments.GetString("vivienda"));
            ReverseTable.Id_Home = vivienda.Id_Home;

            IdMenuItemList.Add(Resource.Id.actDesvincularseCas);
            IdMenuItemList.Add(Resource.Id.actEliminarPerVoG);
            IdMenuItemList.Add(Resource.Id.actSaveMenuItem);

            // The drawer items are looked up on the activity, not on this fragment's view. The
            // activity layout must therefore contain scrimInsetsFrameLayout, or the next lookups
            // throw.
            sifl = activity.FindViewById<DrawerFrameLayout>(Resource.Id.scrimInsetsFrameLayout);

            NavItemAlarm = sifl.FindViewById<RelativeLayout>(Resource.Id.NavItemAlarm);
            TxtItemAlarms = NavItemAlarm.FindViewById<TextView>(Resource.Id.txtSublineAlarmas);

            NavItemInt = sifl.FindViewById<RelativeLayout>(Resource.Id.NavItemInt);
            TxtItemInt = NavItemInt.FindViewById<TextView>(Resource.Id.txt_sublineHomeInteraction);

            txtNombre = view.FindViewById<EditText>(Resource.Id.txtInsertNombreCasa_Edit);
            txtDescripcion = view.FindViewById<EditText>(Resource.Id.txtInsertDescripcionCasa_Edit);
            swtActiveHome = view.FindViewById<Switch>(Resource.Id.swtActiveHome);
            swtReverseHome = view.FindViewById<Switch>(Resource.Id.swtReverseHome);

            txtNombre.Text = vivienda.Name;
            txtDescripcion.Text = vivienda.Description;
            // Both switches get their stored state before the handlers are attached below. Setting
            // them here therefore neither inserts nor deletes a control row and leaves CHECKED
            // unchanged.
            swtActiveHome.Checked = ViviendaDatabase.GetDatabase().isActive(vivienda.Id_Home);
            swtReverseHome.Checked = ControlDatabase.GetDatabase().Existe(clsEnvironment.Id, vivienda.Id_Home);

            swtActiveHome.CheckedChange += SwtActiveHome_CheckedChange;
            swtReverseHome.CheckedChange += SwtReverseHome_CheckedChange;
        }

        /// <summary>
        /// Disables one of the two destructive items, depending on whether an associate record
        /// exists for the current user and this home. Without such a record the leave item is
        /// disabled; with one, the delete item is disabled. In both cases the disabled item gets a
        /// different icon. If the item isn't in the menu, FindItem returns null and the exception
        /// reaches OnCreateView's catch.
        /// </summary>
        private void DisscardAssociates()
        {
            if (!AssociateDatabase.GetDatabase().Existe(clsEnvironment.Id, vivienda.Id_Home))
            {
                IMenuItem item = MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.actDesvincularseCas);
                item.SetEnabled(false);
                item.SetIcon(Resource.Drawable.icons8_c_c_c_link_640);
            }
            else
            {
                IMenuItem item = MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.actEliminarPerVoG);
                item.SetEnabled(false);
                item.SetIcon(Resource.Drawable.icons8_c_admin_640);
            }
        }

        /// <summary>
        /// Inflates the menu only when CheckMenuItemsNull finds the items absent, so that
        /// recreating the view doesn't add them a second time. A menuId of 0 skips inflation but
        /// still sets MainActivity.
        /// </summary>
        private void InitBottomToolBar(int menuId = 0)
        {
            MainActivity = (DrawerActivityPrincipal)Activity;
            if (menuId != 0 && CheckMenuItemsNull())
            {
                MainActivity.BottomToolbar.InflateMenu(menuId);
            }
        }

        /// <summary>
        /// On an Android Menu, removing an id that isn't present does nothing, so the loop can run
        /// over ids that are already gone.
        /// </summary>
        private void RemoveItemsBottomToolbar()
        {
            foreach (var i in IdMenuItemList)
            {
                MainActivity.BottomToolbar.Menu.RemoveItem(i);
            }
        }

        /// <summary>
        /// Starts true and turns false when a lookup in the bottom toolbar menu returns null. With
        /// an empty id list it stays true.
        /// </summary>
        private bool CheckNenuItemsNoNull()
        {
            bool test = true;
            foreach (var i in IdMenuItemList)
            {
                if (MainActivity.BottomToolbar.Menu.FindItem(IdMenuItemList[0]) == null)
                {
                    test = false;
                }
            }
            return test;
        }

        /// <summary>
        /// Counterpart of the check above: it starts true and turns false when a lookup finds an
        /// item.
        /// </summary>
        private bool CheckMenuItemsNull()
        {
            bool test = true;
            foreach (var i in IdMenuItemList)
            {
                if (MainActivity.BottomToolbar.Menu.FindItem(IdMenuItemList[0]) != null)
                {
                    test = false;
                }
            }
            return test;
        }
    
        /// <summary>
	    /// Libera recursos.
	    /// </summary>
	    public void Dispose()
        {
            // Called from OnDestroy. The handlers are detached in their own try, so a failure
            // there still lets the text fields be disposed. Afterwards txtNombre and
            // txtDescripcion are null.
            try
            {
                try
                {
                    swtActiveHome.CheckedChange -= SwtActiveHome_CheckedChange;
                    swtReverseHome.CheckedChange -= SwtReverseHome_CheckedChange;
                }
                catch
                {
                }
                txtNombre.Dispose();
                txtDescripcion.Dispose();
                txtNombre = null;
                txtDescripcion = null;
                GC.Collect();
            }
            catch
            {
            }
        }
    }
}
