/*
 * Runs the screen for editing one window. A tabbed host fragment deserializes the window record
 * from its arguments and passes it to a pager. The general-data page fills in the name,
 * description, room, device picture, version, Wi-Fi strength and SSID from local databases, and
 * adds save, reset and delete items to the main activity's bottom toolbar for as long as it lives.
 * Each toolbar action starts one of three AsyncTask classes. Each task shows a progress dialog,
 * calls a linker on a background thread and reports through toasts on the UI thread. The delete
 * and reset tasks then pop a back stack. When no SSID is found for the device, a dialog listing
 * Wi-Fi networks opens over the page.
 */
using Android.OS;
using Bralalia.Comunicaciones;
using Bralalia.Linkers.Devices;
using Bralalia.Linkers.Login;
using Bralalia.Linkers.Window.Editar.Delete;
using Bralalia.Linkers.Window.Editar.Reset;
using Bralalia.Linkers.Window.Editar.Update;
using Bralalia.Ventanas.Utils;
using Bralalia.Principal.Utils;
using Core.Environment;
using Core.Errors;
using Google.Android.Material.Tabs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using Android.App;
using Android.Views;
using Android.Content;
using Xamarin.Essentials;
using System.Runtime.CompilerServices;
using Modelo.Servicios;
using Bralalia.Services;
using Modelo.Habitaciones;
using Modelo.Schema;
using Modelo.WindowConnection;
using Modelo.Associates;
using Modelo.Ventanas;
using Newtonsoft.Json;
using Modelo.Wifi;
using Modelo.DeviceWifi;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Content.Res;

namespace Bralalia.Ventanas
{

    // VENTANAS FRAGMENT EDITAR Y EDITAR PRINCIPAL
    #region
    public class VentanasFragmentEditar : AndroidX.Fragment.App.Fragment, IToolBarListener
    {
        private TextView lblTitulo;
        private TextView txtCode;
        private TextView txtVersionInfo;
        /// <summary>
        /// Public so that WindowEditUpdateService can read the edited name, the description and the
        /// selected room while it runs.
        /// </summary>
        public EditText txtNombre;
        public Spinner cmbHabitacion;
        public EditText txtDescripcion;

        /// <summary>
        /// Set by ComposeWifiStrengthWidget, which chooses the icon, label text and colour from one
        /// RSSI value.
        /// </summary>
        public AppCompatImageView WifiStrengthImageView;
        public TextView WifiStrengthTextView;
        public TextView WifiSSIDInfoTextView;
        private AppCompatImageView imgDeviceType;
        /// <summary>
        /// Set in init from LinkerDeviceType. Types 1 and 2 pick their picture from the S8 service
        /// flag. Type 3 has its own picture, shows firmware and reads its SSID from the window
        /// record. Any other value falls to the default branches.
        /// </summary>
        public int DeviceType;
        /// <summary>
        /// Starts true. ComposeWifiSsidInfo overwrites it, and for type 3 DeviceSSIDEstateType3Fix
        /// overwrites it again. If it ends up false when the view is created, the Wi-Fi list dialog
        /// opens.
        /// </summary>
        public bool DeviceWifiState = true;

        /// <summary>
        /// The window being edited. Only the two-argument constructor sets it, and OnCreateView and
        /// init read it straight away.
        /// </summary>
        public VentanaTable ventana;

        private VentanasAdaptadorRecycler adapter;
        /// <summary>
        /// Reset to false each time SaveWindow starts an update.
        /// </summary>
        public bool ASSOCIATE_CHANGE;
        private Activity activity;
        private View view;
        private string nombre_habitacion;
        public string TextVersion;

        /// <summary>
        /// Ids of the three bottom-toolbar items this page owns. Used to decide whether the menu
        /// must be inflated and which items to remove on destroy.
        /// </summary>
        public List<int> IdMenuItemList = new List<int>();
        /// <summary>
        /// Host activity, cast in InitBottomToolBar. Every toolbar method goes through its
        /// BottomToolbar, so InitBottomToolBar must run before any of them.
        /// </summary>
        public DrawerActivityPrincipal MainActivity;

        /// <summary>
        /// Leaves ventana null. OnCreateView then throws when it reads the name for the title, and
        /// its catch returns the inflated layout with no fields filled.
        /// </summary>
        public VentanasFragmentEditar()
        {
            this.adapter = null;
            this.ventana = null;
        }

        public VentanasFragmentEditar(VentanasAdaptadorRecycler adapter, VentanaTable ventana)
        {
            this.adapter = adapter;
            this.ventana = ventana;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                base.OnCreateView(inflater, container, savedInstanceState);

                // Inflated first so that the catch block still has a layout to return if a later
                // step throws.
                view = inflater.Inflate(Resource.Layout.ventanas_editar_tab_datos_generales, container, false);
                Activity.Title = ventana.Name;
                HasOptionsMenu = true;
                // Must come before init. It sets MainActivity, which UpdateTBDeleteItem inside
                // init needs in order to find the delete item.
                InitBottomToolBar(Resource.Menu.menu_save_and_delete_submenu);

                // init sets DeviceType and, through ComposeWifiSsidInfo, DeviceWifiState. The two
                // calls below read both values, so they cannot move above this line.
                init(view);

                // Aply device type 3 wifi ssid state fix
                DeviceSSIDEstateType3Fix(DeviceType);

                // Check device wifi state
                CheckDeviceWifiState(DeviceWifiState);

                return view;
            }
            catch 
            {
                // Any exception in the body returns the view as far as it was built.
                return view;
            }
        }

        /// <summary>
        /// Keeps the host cast to Activity. The save, delete and reset tasks are built with this
        /// reference, and they use it for dialogs, strings and RunOnUiThread.
        /// </summary>
        public override void OnAttach(Context activity)
        {
            base.OnAttach(activity);
            this.activity = (Activity)activity;
        }

        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                // The owned items and the inner_submenu group are removed only while the item with
                // the first listed id is still in the menu. If that item is already gone, the
                // toolbar is left as it is.
                if (CheckNenuItemsNoNull())
                {
                    RemoveItemsBottomToolbar();
                    MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.inner_submenu);
                }
                // Releases this page's text views and clears their references. Because of the
                // surrounding catch, a failure anywhere in teardown is silent.
                Dispose();
            }
            catch 
            {
            }
        }

        #region Tool bar bottom controll

        /// <summary>
        /// Sends the three owned item ids to their actions and ignores any other id. An exception
        /// thrown while starting an action is discarded, so the user sees nothing for it.
        /// </summary>
        public void ToolbarBottom_MenuItemClick(object seder, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e)
        {
            IMenuItem id = e.Item;
            switch (id.ItemId)
            {
                case Resource.Id.mnu_delete:
                    try
                    {
                        DeleteWindow();
                    }
                    catch
                    {
                    }
                    break;
                case Resource.Id.mnu_reset:
                    try
                    {
                        ResetWindow();
                    }
                    catch 
                    {
                    }
                    break;
                case Resource.Id.mnu_save:
                    try
                    {
                        SaveWindow();
                    }
                    catch
                    {
                    }
                    break;
            }
        }

        /// <summary>
        /// ComprobarComunicaciones runs first so that isConexion reports a fresh state. Without a
        /// connection, only error message 755 is shown and no task starts.
        /// </summary>
        private void SaveWindow()
        {
            // Comprobar comunicaciones
            ComunicacionesClase.ComprobarComunicaciones();

            if (ComunicacionesClase.isConexion())
            {
                ASSOCIATE_CHANGE = false;
                var windowEditUpdateService = new WindowEditUpdateService(activity, this);
                try
                {
                    // Tries the thread-pool executor first. If that call throws, the task is run
                    // through the default Execute instead.
                    windowEditUpdateService.ExecuteOnExecutor(AsyncTask.ThreadPoolExecutor);
                }
                catch
                {
                    windowEditUpdateService.Execute();
                }
            }
            else
            {
                Toast.MakeText(Activity, clsErrorCode.getErrorMessage(755), ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Confirmation before deleting. The positive button starts DeleteDo and the negative one
        /// shows the cancel toast. No connection check runs before this dialog, unlike save and
        /// reset.
        /// </summary>
        private void DeleteWindow()
        {
            var alert = new AlertDialog.Builder(Activity);
            alert.SetTitle("Bralalia:");
            alert.SetMessage(GetString(Resource.String.alert_delete_window));
            alert.SetCancelable(true);
            alert.SetPositiveButton(GetString(Resource.String.action_okay), (senderAlert, args) =>
            {
                DeleteDo();
            });
            alert.SetNegativeButton(GetString(Resource.String.action_cancel), (senderAlert, args) =>
            {
                CancelOp();
            });

            var dialog = alert.Create();
            dialog.Show();
        }

        /// <summary>
        /// Uses the same connection gate as SaveWindow. Only when connected does it show a
        /// confirmation dialog whose positive button starts ResetDo. Otherwise it shows message
        /// 755.
        /// </summary>
        private void ResetWindow()
        {
            // Comprobar comunicaciones
            ComunicacionesClase.ComprobarComunicaciones();

            if (ComunicacionesClase.isConexion())
            {
                var alert = new AlertDialog.Builder(Activity);
                alert.SetTitle("Bralalia Compact:");
                alert.SetMessage(GetString(Resource.String.alert_reset_window));
                alert.SetCancelable(true);
                alert.SetPositiveButton(GetString(Resource.String.action_okay), (senderAlert, args) =>
                {
                    ResetDo();
                });
                alert.SetNegativeButton(GetString(Resource.String.action_cancel), (senderAlert, args) =>
                {
                    CancelOp();
                });

                var dialog = alert.Create();
                dialog.Show();
            }
            else
            {
                Toast.MakeText(Activity, clsErrorCode.getErrorMessage(755), ToastLength.Long).Show();
            }
        }

        #endregion Tool bar bottom controll

        /// <summary>
        /// Starts the delete task with the same executor fallback as SaveWindow. The task takes the
        /// window from this fragment's ventana field.
        /// </summary>
        private void DeleteDo()
        {
            var windowDeleteService = new WindowEditDeleteService(activity, this);
            try
            {
                windowDeleteService.ExecuteOnExecutor(AsyncTask.ThreadPoolExecutor);
            }
            catch
            {
                windowDeleteService.Execute();
            }
        }

        /// <summary>
        /// Starts the reset task in the same way. Its background part waits 15 seconds after a
        /// successful reset, so the progress dialog stays up that long.
        /// </summary>
        private void ResetDo()
        {
            var windowResetService = new WindowEditResetService(activity, this);
            try
            {
                windowResetService.ExecuteOnExecutor(AsyncTask.ThreadPoolExecutor);
            }
            catch
            {
                windowResetService.Execute();
            } 
        }

        /// <summary>
        /// Shows message 759 when a confirmation dialog is dismissed with cancel. The dialog
        /// callbacks ignore the bool it returns.
        /// </summary>
        private bool CancelOp()
        {
            try
            {
                // Lanzar mensaje
                Toast.MakeText(Activity, clsErrorCode.getErrorMessage(759), ToastLength.Long).Show();
                return true;
            }
            catch
            {
                return false;
            }
        }

        #region Do ALl Init

        /// <summary>
        /// Device type and S8 flag are read first because the picture, the version text and the
        /// SSID text all depend on them.
        /// </summary>
        private void init(View view)
        {
            DeviceType = LinkerDeviceType.get(ventana.Id_Window);
            bool servicef8State = IsS8Service(ventana);

            txtCode = view.FindViewById<TextView>(Resource.Id.txtCodigoVentana);
            txtVersionInfo = view.FindViewById<TextView>(Resource.Id.txtVersionInfo);
            lblTitulo = view.FindViewById<TextView>(Resource.Id.lblTituloVentana);
            txtNombre = view.FindViewById<EditText>(Resource.Id.txtNombreVentana);
            cmbHabitacion = view.FindViewById<Spinner>(Resource.Id.cmbHabitacion);
            txtDescripcion = view.FindViewById<EditText>(Resource.Id.txtDescripcionVentana);
            imgDeviceType = view.FindViewById<AppCompatImageView>(Resource.Id.deviceImage);
            WifiStrengthImageView = view.FindViewById<AppCompatImageView>(Resource.Id.deviceStrengthWifiImage);
            WifiStrengthTextView = view.FindViewById<TextView>(Resource.Id.textViewWifiStrengthInfo);
            WifiSSIDInfoTextView = view.FindViewById<TextView>(Resource.Id.textViewWifiSSIDInfo);

            imgDeviceType.SetImageResource(GetNumberResource(LinkerDeviceType.get(ventana.Id_Window), servicef8State));
            // Version label, then " - ", then firmware. For example, type 3 with firmware "2.1"
            // gives the type-3 version string followed by " - 2.1". Types 1 and 2 end with " - "
            // and nothing after it, because their firmware is empty.
            txtVersionInfo.Text = GetDeviceVersion(DeviceType) + " - " + GetDeviceFirmware(DeviceType);

            // Only logs the SensorPush flag to the console. Nothing on screen changes with it.
            if (ventana.SensorPush)
            {
                Console.WriteLine("El estado de push sendor es true para esta ventana");
            }
            else
            {
                Console.WriteLine("El estado de push sendor es false para esta ventana");
            }

            txtCode.Text = ventana.Id_Window;
            txtNombre.Text = ventana.Name;
            txtDescripcion.Text = ventana.Description;

            // Enables or greys out the delete item. This depends on MainActivity having been set
            // by InitBottomToolBar.
            UpdateTBDeleteItem();

            // Llenar cmbHabitacion
            List<String> habitaciones = new List<string>();
            // Lists the room names for the current home and user. Their order is the spinner
            // order, so an index in the spinner matches a position in this list.
            foreach(var a in Modelo.Habitaciones.HabitacionDatabase.GetDatabase().GetAllByVivienda(clsEnvironment.Home, clsEnvironment.Id))
            {
                habitaciones.Add(a.Name);
            }
            ArrayAdapter<String> adapter = new ArrayAdapter<String>(Activity, Android.Resource.Layout.SimpleSpinnerItem, habitaciones);
            cmbHabitacion.Adapter = adapter;

            // Seleccionar el spinner habitacion de la ventana que se ha seleccionado!
            try
            {
                // Takes the room of the window's first schema row and turns it into a name. If
                // there is no schema row, ElementAt throws, the catch ignores it and the spinner
                // keeps its first item selected.
                nombre_habitacion = HabitacionDatabase.GetDatabase().getName(clsEnvironment.Home, SchemaDatabase.GetDatabase().Get(ventana.Id_Window).ElementAt(0).Id_Room);
                SelectSpinnerItemByValue(cmbHabitacion, nombre_habitacion);
            }
            catch
            {
            }

            // Compose widget
            ComposeWifiStrengthWidget(-ventana.Rssi); //fix negative
            // Appends to the text already set in the layout rather than replacing it. As a side
            // effect, this call also sets DeviceWifiState.
            WifiSSIDInfoTextView.Text += ComposeWifiSsidInfo(DeviceType);
        }

        #endregion Do ALl Init

        #region Bottom ToolBar Controll

        // Menu bottom toolbar controll
        private void InitBottomToolBar(int menuId = 0)
        {
            // Registers the owned ids before the null check below, because that check looks up the
            // first of them.
            MainActivity = (DrawerActivityPrincipal)Activity;
            IdMenuItemList.Add(Resource.Id.mnu_delete);
            IdMenuItemList.Add(Resource.Id.mnu_reset);
            IdMenuItemList.Add(Resource.Id.mnu_save);

            // Inflates only when the delete item is not already in the menu, so reopening the page
            // does not add a second set. A menuId of 0 skips inflation.
            if (menuId != 0 && CheckMenuItemsNull())
            {
                this.MainActivity.BottomToolbar.InflateMenu(menuId);
            }
        }

        /// <summary>
        /// Removes each owned item by id. The submenu group is removed separately by OnDestroy.
        /// </summary>
        private void RemoveItemsBottomToolbar()
        {
            foreach (int i in IdMenuItemList)
            {
                this.MainActivity.BottomToolbar.Menu.RemoveItem(i);
            }
        }

        /// <summary>
        /// Returns true while the menu holds the item whose id is IdMenuItemList[0]. Each loop pass
        /// repeats that same lookup, so the result depends only on that id.
        /// </summary>
        private bool CheckNenuItemsNoNull()
        {
            bool state = true;
            foreach (int i in IdMenuItemList)
            {
                if ((this.MainActivity.BottomToolbar.Menu.FindItem(IdMenuItemList[0])) == null)
                {
                    state = false;
                }
            }
            return state;
        }

        /// <summary>
        /// The inverse test to the one above. It is true when the item with the first listed id is
        /// absent, and InitBottomToolBar uses it to decide whether to inflate.
        /// </summary>
        private bool CheckMenuItemsNull()
        {
            bool state = true;
            foreach (int i in IdMenuItemList)
            {
                if ((this.MainActivity.BottomToolbar.Menu.FindItem(IdMenuItemList[0])) != null)
                {
                    state = false;
                }
            }
            return state;
        }

        /// <summary>
        /// Delete is disabled and shown with the grey icon while the window's connection row is
        /// Active, or while an associate record exists for the current user and this window's home.
        /// Any exception, such as a missing row, is only logged.
        /// </summary>
        public void UpdateTBDeleteItem()
        {
            try
            {
                Modelo.WindowConnection.WindowConnectionTable windowConnectionTable = WindowConnectionDatabase.GetDatabase().Get(ventana.Id_Window);
                IMenuItem item = MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.mnu_delete);

                if (windowConnectionTable.Active || AssociateDatabase.GetDatabase().Existe(clsEnvironment.Id, ventana.Id_Home))
                {
                    item.SetEnabled(false);
                    item.SetIcon(Resource.Drawable.ic_key_wifi_icon_grey);
                }
                else
                {
                    item.SetEnabled(true);
                    item.SetIcon(Resource.Drawable.ic_key_wifi_icon);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }

        }

        #endregion Bottom ToolBar Controll

        #region Modificaciones Fase 6 Inicios!

        /// <summary>
        /// Types 1 and 2 share one rule: the S8 service gives the k8 picture, otherwise the compact
        /// picture. Type 3 always gets the block picture. Any other type returns 0.
        /// </summary>
        public int GetNumberResource(int deviceType, bool servicef8State)
        {
            int ret_value = 0;
            switch (deviceType)
            {
                case 1:
                    if (servicef8State)
                    {
                        ret_value = Resource.Drawable.dispositivo_k8_wifi;
                    }
                    else
                    {
                        ret_value = Resource.Drawable.dispositivo_bralalia_compact_wifi;
                    }
                    break;
                case 2:
                    if (servicef8State)
                    {
                        ret_value = Resource.Drawable.dispositivo_k8_wifi;
                    }
                    else
                    {
                        ret_value = Resource.Drawable.dispositivo_bralalia_compact_wifi;
                    }
                    break;
                case 3:
                    ret_value = Resource.Drawable.dispositivo_bloque_wifi;
                    break;
            }
            return ret_value;
        }

        /// <summary>
        /// Besides returning the localized version label, stores it in TextVersion. An unknown type
        /// yields the "not found" string.
        /// </summary>
        public string GetDeviceVersion(int deviceType)
        {
            switch (deviceType)
            {
                case 1:
                    TextVersion = GetString(Resource.String.message_version_bralalia_k8);
                    break;
                case 2:
                    TextVersion = GetString(Resource.String.message_version_bralalia_compact);
                    break;
                case 3:
                    TextVersion = GetString(Resource.String.message_version_blockdomi);
                    break;
                default:
                    TextVersion = GetString(Resource.String.message_version_not_found);
                    break;
            }
            return TextVersion;
        }

        /// <summary>
        /// Only type 3 reports firmware, taken from the window record. Every other type returns an
        /// empty string, which leaves the version label ending in " - ".
        /// </summary>
        public string GetDeviceFirmware(int deviceType)
        {
            string firmware_version;
            if (deviceType == 3)
            {
                firmware_version = ventana.Firmware;
            }
            else
            {
                firmware_version = "";
            }
            return firmware_version;
        }

        /// <summary>
        /// Scans the window's services and stops at the first whose Id_Service is exactly "S8". No
        /// services, or no match, gives false.
        /// </summary>
        public bool IsS8Service(VentanaTable ventana)
        {
            bool if_servicef8 = false;
            foreach (ServicioTable servicio in new clsService(ventana).Services.getServices(ventana.Id_Window))
            {
                if (servicio.Id_Service == "S8")
                {
                    if_servicef8 = true;
                    break;
                }
            }
            return if_servicef8;
        }

        /// <summary>
        /// Returns the SSID stored for the current home, or an empty string when there is no row or
        /// the lookup throws. ComposeWifiSsidInfo uses it as a test of whether any network is
        /// saved.
        /// </summary>
        public string GetAnySsidDB()
        {
            try
            {
                string result = "";
                WifiTable wifiDispositivoTipo1 = WifiDatabase.GetDatabase().Get(clsEnvironment.Home);
                if (wifiDispositivoTipo1 != null)
                {
                    result = wifiDispositivoTipo1.SSID;
                }
                return result;
            }
            catch 
            {
                return "";
            }
        }

        /// <summary>
        /// Type 3 reads the SSID from the window record. Other types read it from the device Wi-Fi
        /// table, with null becoming an empty string. A lookup failure also returns an empty
        /// string, which callers treat as "no SSID".
        /// </summary>
        public string GetDeviceSSID(int deviceType)
        {
            try
            {
                string device_ssid = GetString(Resource.String.message_version_not_found);
                if (deviceType == 3)
                {
                    device_ssid = ventana.Ssid;
                }
                else
                {
                    string device_ssid_2 = DeviceWifiDatabase.GetDatabase().Get(ventana.Id_Window).Ssid;
                    if (device_ssid_2 != null)
                    {
                        device_ssid = device_ssid_2;
                    }
                    else
                    {
                        device_ssid = "";
                    }
                }
                return device_ssid;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return "";
            }
        }

        /// <summary>
        /// Compares after passing both sides through FilterSSID, and the stored SSID is trimmed
        /// first. The first match returns true. No rows, or any exception such as a null stored
        /// SSID, gives false.
        /// </summary>
        public bool IsDeviceSSIDinDB(string deviceSSID)
        {
            try
            {
                List<WifiTable> dispositivoWifis = WifiDatabase.GetDatabase().getList(ventana.Id_Home).ToList();
                string ssidFiltered = ComunicacionesClase.FilterSSID(deviceSSID);
                foreach (WifiTable dispositivoWifi in dispositivoWifis)
                {
                    if (ComunicacionesClase.FilterSSID(dispositivoWifi.SSID.Trim()) == ssidFiltered)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Example: if the device SSID is found and the home has saved networks, the result is " "
        /// + SSID + " " + the in-db or not-in-db message. With no saved networks it ends with the
        /// add-new message. An empty SSID sets DeviceWifiState false and gives two spaces before
        /// the not-found text.
        /// </summary>
        public string ComposeWifiSsidInfo(int deviceType)
        {
            string ret_value = GetDeviceSSID(deviceType);

            if (!string.IsNullOrEmpty(ret_value))
            {
                DeviceWifiState = true;
                if (!string.IsNullOrEmpty(GetAnySsidDB()))
                {
                    if (!IsDeviceSSIDinDB(ret_value))
                    {
                        ret_value = ret_value + " " + GetString(Resource.String.message_device_ssid_not_in_db);
                    }
                    else
                    {
                        ret_value = ret_value + " " + GetString(Resource.String.message_device_ssid_in_db);
                    }
                }
                else
                {
                    ret_value = ret_value + " " + GetString(Resource.String.message_device_ssid_add_new);
                }
            }
            else
            {
                DeviceWifiState = false;
                ret_value = ret_value + " " + GetString(Resource.String.message_version_not_found);
            }

            // The char is concatenated as a leading space, which separates the result from the
            // label text it is appended to.
            return ' ' + ret_value;
        }

        /// <summary>
        /// For type 3, re-derives DeviceWifiState from the device Wi-Fi table rather than the
        /// window record. It runs after init, so it overrides the value ComposeWifiSsidInfo set.
        /// Other types keep that value.
        /// </summary>
        public void DeviceSSIDEstateType3Fix(int deviceType)
        {
            // SSID Fix:type3 conmutate state wifi true!
            if (deviceType == 3)
            {
                if (!string.IsNullOrEmpty(DeviceWifiDatabase.GetDatabase().Get(ventana.Id_Window).Ssid))
                {
                    DeviceWifiState = true;
                }
                else
                {
                    DeviceWifiState = false;
                }
            }
        }

        /// <summary>
        /// Takes a negative dBm value, so init negates the stored Rssi before calling it. For
        /// example, a stored 55 becomes -55 and falls in the -50 to -60 band: level 3, "good",
        /// blue. Values from -1 to -49 are very good, -60 to -69 nice, -70 or lower ugly. Zero or
        /// any positive value shows offline.
        /// </summary>
        public void ComposeWifiStrengthWidget(int rssi)
        {
            if (rssi < 0 && rssi > -50)
            {
                WifiStrengthImageView.SetImageResource(Resource.Drawable.ic_wifi_level4);
                WifiStrengthTextView.Text = GetString(Resource.String.message_device_wifi_state_very_good);

                try
                {// Texto verde
                    // If the colour resource cannot be resolved, the catch falls back to a plain
                    // system colour. Each band below follows the same pattern.
                    WifiStrengthTextView.SetTextColor(new Color(Context.GetColor(Resource.Color.colorGreen)));

                }
                catch
                {
                    WifiStrengthTextView.SetTextColor(ColorStateList.ValueOf(Android.Graphics.Color.Green));
                }
            }
            else
            {
                if (rssi <= -50 && rssi > -60)
                {
                    WifiStrengthImageView.SetImageResource(Resource.Drawable.ic_wifi_level3);
                    WifiStrengthTextView.Text = GetString(Resource.String.message_device_wifi_state_good);

                    try
                    {// Texto azul
                        WifiStrengthTextView.SetTextColor(new Color(Context.GetColor(Resource.Color.colorEstadoWifiPrimaryBlue)));

                    }
                    catch
                    {
                        WifiStrengthTextView.SetTextColor(ColorStateList.ValueOf(Android.Graphics.Color.Blue));
                    }
                }
                else
                {
                    if (rssi <= -60 && rssi > -70)
                    {
                        WifiStrengthImageView.SetImageResource(Resource.Drawable.ic_wifi_level2);
                        WifiStrengthTextView.Text = GetString(Resource.String.message_device_wifi_state_nice);

                        try {// Texto amarillo
                            WifiStrengthTextView.SetTextColor(new Color(Context.GetColor(Resource.Color.colorEstadoWifiYellow)));

                        }
                        catch 
                        {
                            WifiStrengthTextView.SetTextColor(ColorStateList.ValueOf(Android.Graphics.Color.Yellow));
                        }
                    }
                    else
                    {
                        if (rssi <= -70)
                        {
                            WifiStrengthImageView.SetImageResource(Resource.Drawable.ic_wifi_level1);
                            WifiStrengthTextView.Text = GetString(Resource.String.message_device_wifi_state_ugly);

                            try
                            {// Texto rojo
                                WifiStrengthTextView.SetTextColor(new Color(Context.GetColor(Resource.Color.colorEstadoWifiRed)));

                            }
                            catch
                            {
                                WifiStrengthTextView.SetTextColor(ColorStateList.ValueOf(Android.Graphics.Color.Red));
                            }
                        }
                        else
                        {// Texto naranja
                            WifiStrengthImageView.SetImageResource(Resource.Drawable.ic_wifi_level_0_off);
                            WifiStrengthTextView.Text = GetString(Resource.String.message_device_wifi_state_offline);

                            try
                            {
                                WifiStrengthTextView.SetTextColor(new Color(Context.GetColor(Resource.Color.colorEstadoWifiOrange)));

                            }
                            catch 
                            {
                                WifiStrengthTextView.SetTextColor(ColorStateList.ValueOf(Android.Graphics.Color.LightGray));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Linear search comparing each item's ToString with the given name. The first match is
        /// selected. With no match the selection is left unchanged, and the spinner must have an
        /// ArrayAdapter.
        /// </summary>
        public static void SelectSpinnerItemByValue(Spinner spnr, string nombre_habitacion)
        {
            ArrayAdapter ad = (ArrayAdapter)spnr.Adapter;
            for (int i = 0; i < ad.Count; i++)
            {
                if (ad.GetItem(i).ToString() == nombre_habitacion)
                {
                    spnr.SetSelection(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Only acts when there is no device SSID. Any existing "dialog" fragment is removed before
        /// the new one is shown under the same tag, so only one is open at a time. The transaction
        /// goes onto the back stack.
        /// </summary>
        public void CheckDeviceWifiState(bool deviceWifiState)
        {
            if (!deviceWifiState)
            {
                AndroidX.Fragment.App.FragmentManager fragmentManager = this.Activity.SupportFragmentManager;
                AndroidX.Fragment.App.FragmentTransaction ft = fragmentManager.BeginTransaction();
                AndroidX.Fragment.App.Fragment prev = fragmentManager.FindFragmentByTag("dialog");
                if (prev != null)
                {
                    ft.Remove(prev);
                }
                ft.AddToBackStack(null);
                // Enviamos los paramentros para actualizar la visuaizacion del icono de estado!
                DialogFragmentDeviceWifiList frag = DialogFragmentDeviceWifiList.NewInstance(null);
                // The dialog gets this fragment, the device type and the window id so that it can
                // update the Wi-Fi status shown here.
                frag.FragmentEditar = this;
                frag.DeviceType = this.DeviceType;
                frag.DeviceId = ventana.Id_Window;
                frag.Show(ft, "dialog");
            }
        }

        #endregion Modificaciones Fase 6 Finales!

        /// <summary>
        /// Disposes four text views and then clears their references. Each stage swallows its own
        /// exceptions, so a view that is already null does not stop the later steps.
        /// </summary>
        public void Dispose()
        {
           
            try
            {
                try
                {
                    lblTitulo.Dispose();
                    txtCode.Dispose();
                    txtNombre.Dispose();
                    txtDescripcion.Dispose();
                }
                catch
                {
                }

                try
                {
                    lblTitulo = null;
                    txtCode = null;
                    txtNombre = null;
                    txtDescripcion = null;
                }
                catch
                {
                }

                // Forces a garbage collection after the references are cleared.
                GC.Collect();
            }
            catch 
            {
            }
        }
    }

    /// <summary>
    /// Tabbed container for the edit screen. Its ChildFragmentManager is handed to the pager
    /// adapter that creates the tab pages.
    /// </summary>
    public class VentanasFragmentEditarPrincipal : AndroidX.Fragment.App.Fragment
    {
        VentanasAdaptadorRecycler adaptador;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.ventanas_editar_tabs, container, false);

            InicializarTabs(view);

            return view;
        }

        public VentanasFragmentEditarPrincipal(VentanasAdaptadorRecycler adaptador)
        {
            this.adaptador = adaptador;
        }

        /// <summary>
        /// Arguments must hold the window serialized as JSON under the key "ventana". The pager
        /// adapter receives the deserialized copy, not a database record.
        /// </summary>
        public void InicializarTabs(View view)
        {
            // Obtener el objeto VentanaTable de habitaciones!
            VentanaTable ventana_raw = JsonConvert.DeserializeObject<VentanaTable>(Arguments.GetString("ventana"));

            // Listado de nombres de habitaciones
            List<HabitacionTable> habitaciones = HabitacionDatabase.GetDatabase().GetAll().ToList();

            // Cargar los viewpager con tabs
            ViewPager vp_principal = view.FindViewById<ViewPager>(Resource.Id.view_pager_ventanas_editar);
            vp_principal.Adapter = new VentanasEditarTabsPagerAdapter(ChildFragmentManager, adaptador, ventana_raw);
            TabLayout tabs = view.FindViewById<TabLayout>(Resource.Id.tab_layout_ventanas_editar);
            tabs.TabMode = TabLayout.ModeScrollable;
            // Tabs scroll horizontally and are bound to the pager, so tab titles and page changes
            // stay in step.
            tabs.SetupWithViewPager(vp_principal);


        }
    }

    #endregion


    #region CLASES WINDOW EDIT SERVICE

    /// <summary>
    /// Sends the edited name, description and room of the fragment's window through
    /// LinkerWindowUpdate. It shows a progress dialog while it runs.
    /// </summary>
    public class WindowEditUpdateService : AsyncTask
    {
        public Activity _context;
        public DialogManager Dm;
        public Dialog DialogProgressBar;
        public ProgressDialog _progressDialog;
        public VentanasFragmentEditar Fragment;

        public WindowEditUpdateService(Activity context, VentanasFragmentEditar fragment)
        {
            _context = context;
            Fragment = fragment;
        }
        /// <summary>
        /// Runs on the UI thread before the background work. If the custom progress dialog cannot
        /// be created, a ProgressDialog is built instead, and then Dm stays null.
        /// </summary>
        protected override void OnPreExecute()
        {
            base.OnPreExecute();
            try
            {
                Dm = new DialogManager(_context);
                DialogProgressBar = Dm.CreateDialogProgressBar(Resource.Layout.layout_loading_dialog_progressbar, true);
                Dm.SetDialogProgressBar(true, DialogProgressBar);
            }
            catch 
            {
                _progressDialog = new ProgressDialog(_context);
                _progressDialog.Window.SetBackgroundDrawable(_context.Resources.GetDrawable(Resource.Drawable.boton));
                _progressDialog.SetContentView(Resource.Layout.progressbar);
            }
        }

        /// <summary>
        /// Runs off the UI thread. Update_Do posts its own toasts, and the returned value is always
        /// true, whatever the outcome.
        /// </summary>
        protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
        {
            Update_Do(_context);
            return true;
        }

        /// <summary>
        /// Closes the progress dialog, then releases the task. The edit page is left open after a
        /// save.
        /// </summary>
        protected override void OnPostExecute(Java.Lang.Object result)
        {
            base.OnPostExecute(result);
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
        /// Hides and disposes the custom dialog. When the fallback path was used, Dm is null, the
        /// call throws and false is returned.
        /// </summary>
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

        /// <summary>
        /// Success shows the "data sent" message and failure shows the linker's Error_Message. An
        /// exception shows error 751. Every toast goes through RunOnUiThread because this runs on
        /// the worker thread.
        /// </summary>
        public bool Update_Do(Activity _context)
        {
            try
            {
                // If no room is selected, SelectedItem is null and ToString throws, which leads to
                // the 751 message.
                if (LinkerWindowUpdate.update_Do(Fragment.ventana, Fragment.txtNombre.Text, Fragment.txtDescripcion.Text,
                    Fragment.cmbHabitacion.SelectedItem.ToString()))
                {
                    _context.RunOnUiThread(() =>
                    {
                        Toast.MakeText(_context, _context.GetString(Resource.String.message_data_send_correct), ToastLength.Long).Show();
                    });
                    return true;
                }
                else
                {
                    _context.RunOnUiThread(() =>
                    {
                        Toast.MakeText(_context, LinkerWindowUpdate.Error_Message, ToastLength.Long).Show();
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

    /// <summary>
    /// Deletes the fragment's window through LinkerWindowDelete. On completion it closes the
    /// progress dialog and pops one back-stack entry.
    /// </summary>
    public class WindowEditDeleteService : AsyncTask
    {
        public Activity _context;
        public DialogManager Dm;
        public Dialog DialogProgressBar;
        public ProgressDialog _progressDialog;
        public VentanasFragmentEditar Fragment;

        public WindowEditDeleteService(Activity context, VentanasFragmentEditar fragment)
        {
            _context = context;
            Fragment = fragment;
        }
        protected override void OnPreExecute()
        {
            base.OnPreExecute();
            try
            {
                // Same progress setup as the update task, passing true as the second argument.
                Dm = new DialogManager(_context);
                DialogProgressBar = Dm.CreateDialogProgressBar(Resource.Layout.layout_loading_dialog_progressbar, true);
                Dm.SetDialogProgressBar(true, DialogProgressBar);
            }
            catch 
            {
                _progressDialog = new ProgressDialog(_context);
                _progressDialog.Window.SetBackgroundDrawable(_context.Resources.GetDrawable(Resource.Drawable.boton));
                _progressDialog.SetContentView(Resource.Layout.progressbar);
            }
        }

        protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
        {
            Delete_Do(_context);
            return true;
        }

        protected override void OnPostExecute(Java.Lang.Object result)
        {
            base.OnPostExecute(result);
            cancelProgress();
            // Pops only when the back stack has at least one entry, so a stack that is already
            // empty is left alone.
            AndroidX.Fragment.App.FragmentManager fm = Fragment.ParentFragment.FragmentManager; // the edit screen hosting this page
            AndroidX.Fragment.App.FragmentTransaction ft = fm.BeginTransaction();
            if (fm.BackStackEntryCount > 0)
            {
                fm.PopBackStack();
                ft.Commit();
            }
            Dispose();
        }

        protected override void OnCancelled()
        {
            base.OnCancelled();
            // A cancelled delete only closes the progress dialog and releases the task. It does
            // not navigate.
            cancelProgress();
            Dispose();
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

        /// <summary>
        /// Returns true only when LinkerWindowDelete reports success. Failure shows its
        /// Error_Message, and an exception shows error 751.
        /// </summary>
        public bool Delete_Do(Activity _context)
        {
            try
            {
                if (LinkerWindowDelete.deleteDo(Fragment.ventana))
                {
                    // After a successful delete, waits 3 seconds on the worker thread before the
                    // confirmation toast and before LinkerUpdateService refreshes data.
                    Thread.Sleep(3000);
                    _context.RunOnUiThread(() =>
                    {
                        Toast.MakeText(_context, _context.GetString(Resource.String.message_data_send_correct), ToastLength.Long).Show();
                    });

                    // Actualizar ventana!
                    LinkerUpdateService.update_Do(_context);

                    return true;
                }
                else
                {
                    _context.RunOnUiThread(() =>
                    {
                        Toast.MakeText(_context, LinkerWindowDelete.Error_Message, ToastLength.Long).Show();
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

    /// <summary>
    /// Resets the fragment's window through LinkerWindowReset. It follows the same lifecycle as the
    /// delete task, but waits longer after success.
    /// </summary>
    public class WindowEditResetService : AsyncTask
    {
        public Activity _context;
        public DialogManager Dm;
        public Dialog DialogProgressBar;
        public ProgressDialog _progressDialog;
        public VentanasFragmentEditar Fragment;
        public WindowEditResetService(Activity context, VentanasFragmentEditar fragment)
        {
            _context = context;
            Fragment = fragment;
        }
        protected override void OnPreExecute()
        {
            base.OnPreExecute();
            try
            {
                Dm = new DialogManager(_context);
                // Passes false as the second argument, where the update and delete tasks pass
                // true.
                DialogProgressBar = Dm.CreateDialogProgressBar(Resource.Layout.layout_loading_dialog_progressbar, false);
                Dm.SetDialogProgressBar(true, DialogProgressBar);
            }
            catch 
            {
                _progressDialog = new ProgressDialog(_context);
                _progressDialog.Window.SetBackgroundDrawable(_context.Resources.GetDrawable(Resource.Drawable.boton));
                _progressDialog.SetContentView(Resource.Layout.progressbar);
                // Only this fallback dialog is made cancelable.
                _progressDialog.SetCancelable(true);
            }
        }

        protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
        {
            Reset_Do(_context);
            return true;
        }

        protected override void OnPostExecute(Java.Lang.Object result)
        {
            base.OnPostExecute(result);
            cancelProgress();
            // As in the delete task, this pops one entry when one exists, after the progress
            // dialog is closed.
            AndroidX.Fragment.App.FragmentManager fm = Fragment.ParentFragment.FragmentManager; // the edit screen hosting this page
            AndroidX.Fragment.App.FragmentTransaction ft = fm.BeginTransaction();
            if (fm.BackStackEntryCount > 0)
            {
                fm.PopBackStack();
                ft.Commit();
            }
            Dispose();
        }

        protected override void OnCancelled()
        {
            base.OnCancelled();
            cancelProgress();
            Dispose();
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

        /// <summary>
        /// Success builds a message from two localized parts around the window name. Failure shows
        /// LinkerWindowReset.Error_Message, and an exception shows error 751.
        /// </summary>
        public bool Reset_Do(Activity _context)
        {
            try
            {
                if (LinkerWindowReset.reset_Do(Fragment.ventana))
                {
                    // Holds the worker thread for 15 seconds after a successful reset, before the
                    // toast and the LinkerUpdateService refresh. The progress dialog stays up for
                    // that time.
                    Thread.Sleep(15000);
                    _context.RunOnUiThread(() =>
                    {
                        Toast.MakeText(_context, _context.GetString(Resource.String.message_window_restart_1) + Fragment.ventana.Name + " " +
                            _context.GetString(Resource.String.message_window_restart_2), ToastLength.Long).Show();
                    });

                    // Actualizar ventana!
                    LinkerUpdateService.update_Do(_context);

                    return true;
                }
                else
                {
                    _context.RunOnUiThread(() =>
                    {
                        Toast.MakeText(_context, LinkerWindowReset.Error_Message, ToastLength.Long).Show();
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
    #endregion
}
