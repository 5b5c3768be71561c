using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Gms.Common;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using Bralalia.Alarmas;
using Bralalia.Ajustes;
using Bralalia.Comunicaciones;
using Bralalia.Conditions;
using Bralalia.General;
using Bralalia.Habitaciones;
using Bralalia.Integration;
using Bralalia.Leave_Associates;
using Bralalia.Linkers.Login;
using Bralalia.Linkers.Notifications.Refresh;
using Bralalia.Linkers.Notifications.Register;
using Bralalia.Linkers.Set_User_Connected;
using Bralalia.Login;
using Bralalia.Principal;
using Bralalia.Principal.Services;
using Bralalia.Principal.Utils;
using Bralalia.Ventanas;
using Bralalia.Viviendas;
using Core.Environment;
using Core.Errors;
using Modelo.Associates;
using Modelo.Conditions;
using Modelo.Globals;
using Modelo.Notifications;
using Modelo.Usuarios;
using Modelo.Viviendas;
using Xamarin.Essentials;
using ConnectionStatus = Xamarin.Essentials.ConnectivityChangedEventArgs;
using Environment = Android.OS.Environment;
using Fragment = AndroidX.Fragment.App.Fragment;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace Bralalia
{
    /// <summary>
    /// SingleTop: launching this activity while it is already on top sends the intent to
    /// OnNewIntent instead of creating a new instance.
    /// </summary>
    [Activity(Label = "@string/app_name",
        Theme = "@style/BralaliaTheme",
        ScreenOrientation = ScreenOrientation.Portrait,
        MainLauncher = false,
        LaunchMode = LaunchMode.SingleTop,
        AlwaysRetainTaskState = true)]
    public class DrawerActivityPrincipal : AndroidX.AppCompat.App.AppCompatActivity
    {
        /*Objetos de la Interfaz de Usuario Utilizados Para la Gestion del Menú de Opciones, de la parte superior e inferior*/
        private Toolbar toolbar;
        private DrawerFrameLayout sifl;

        private RelativeLayout NavItemHome;
        private RelativeLayout NavItemRoom;
        private RelativeLayout NavItemWindow;
        private RelativeLayout NavItemSettings;
        private RelativeLayout NavItemAlarm;
        private RelativeLayout NavItemInt;

        private TextView TxtItemHome;
        private TextView TxtItemRoom;
        private TextView TxtItemWindow;
        private TextView TxtItemSettings;
        private TextView TxtItemAlarms;
        private TextView TxtItemInt;


        public Toolbar BottomToolbar { get; set; }
        public ImageButton ImgInternetStatus;
        public ImageButton ImgLocalStatus;
        public ImageButton BtnWizard;
        private AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout;
        private AndroidX.Legacy.App.ActionBarDrawerToggle drawerToggle;
        private int ToolbarBottomHeight;

        //Arreglo para realizar seguimiento de estado de elementos del Menú 
        //Se reporta el estado activo del elemento visible en la Interfaz de Usuario de la Aplicación
        //Indice 0: Actividad principal - Viviendas
        //Indice 1: Habitaciones
        //Indice 2: Puertas y Ventanas
        //Indice 3: Ajustes
        //Indice 4: Alarmas
        //Indice 5: Integración
        private bool[] ArrayNavItemActive = new bool[6];

        private static readonly string TAG = typeof(DrawerActivityPrincipal).Name; // Var TAG empleada por GCM.
        /// <summary>
        /// Static, so every instance of this activity shares it. It guards the check-and-clear of
        /// clsEnvironment.LOCK_ECOSYSTEM in OnResume.
        /// </summary>
        static readonly object Lock = new object(); // Bloqueo para que la actualización de datos del ecosistema solo se ejecute una vez a la vez.

        /*Objetos Utilizados para la Gestión del POP UP con funciones de Salir del Ecosistema y Eliminar al Usuario Conectado al Ecosistema*/
        private Android.Views.IMenu MenuRef;
        // Objeto Menú
        // Utilizado por el proceso que gestiona el cierre de sesión, y mostrar la activity Login

        private Intent IState;
        // Intent del servicio de información
        // Utilizado por el proceso que gestiona el cierre de sesión

        private Intent IAlarms;
        // Intent del servicio de alarmas
        // Utilizado por el proceso que gestiona el cierre de sesión

        private UsuarioTable ActiveUser;
        // Etiqueta del usuario Activo

        public string AppVersion; // Genera una referencia a la versión de la app: Resource --> AndroidManifest --> <android:versionName="10.0.0">

        // Notificaciones
        internal static readonly string CHANNEL_ID = "my_notification_channel"; // Var Channel ID para gestionar notificaciones.
        internal static int NOTIFICATION_ID;

        // Mac Address apareja la  conexión al Wifi del KNX
        public string macaddress;

        // Intent del servicio de monitor de conexiones (Vivienda estándar)
        public Intent HomeConServiceStart;

        //Intent del servicio de Windows Desconectada (Vivienda V2)
        public Intent WinDiscServiceStart;
        //Flag para evitar crear conflictos para las conexiones de vinculación Wifi
        public static bool InVinculTestWifi = false;
        // Flag para controlar aviso de seguridad
        public bool LOCK_ECOSYSTEM = true;

        /// <summary>
        /// SetContentView must come before init(), which looks up the views. initDatabase must come
        /// before the cover and before any database read.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Forzamos el uso de la actividad Principal en el modo vertical
            RequestedOrientation = ScreenOrientation.Portrait;

            // Forzamos el modo de representación vectorial de las imagenes
            AndroidX.AppCompat.App.AppCompatDelegate.CompatVectorFromResourcesEnabled = true;

            // Esto cuando se esconde permite que el Layout se ajuste a la zona libre de la UI.

            // Dado que el teclado reduce el alto libre de la Activity. main_content con ListView con GoneBehaviour (que no siempre aparece),
            // eso hace que al ocultar el layout ListView --> Listado Items, este último ajusta su alto a la zona libre de la UI.
            Window.SetSoftInputMode(SoftInput.AdjustPan);

            // Estabece el cargado del componente XML donde esta definido el layout de la UI.
            SetContentView(Resource.Layout.FragmentContainer);

            Title = GetString(Resource.String.EcosistemaBlick);

            // Xamarin.Essentials must be initialised before init() subscribes to
            // Connectivity.ConnectivityChanged.
            Platform.Init(this, bundle);

            // Obtener el lenguaje seleccionado por el usuario, para mostrar menús del Sistema Operativo (Alert Dialog, picker,...) en el idioma seleccionado en la App.
            // Se guarda el lenguaje seleccionado, para posteriormente ser enviado al backend en el login, confirmación de clave de usuario, recuperación de credenciales,... etc.
            GetLangData();

            // Obtener la versión de la App instalada.
            // Se guarda el valor de la versión, para posteriormente ser enviado al backend en el login, para log de control.
            GetVersionData();

            // Logs every extra of the launch intent through GetString. Extras that are not strings
            // are logged as null.
            if (Intent.Extras != null)
            {
                foreach (var key in Intent.Extras.KeySet())
                {
                    var value = Intent.Extras.GetString(key);
                    Android.Util.Log.Debug(TAG, "Key: {0} Value: {1}", key, value);
                }
            }

            // Comprueba si el dispositivo soporta las Play Services y si la versión instalada es la correcta.
            IsPlayServicesAvailable();

            // Create NotificationChannel, but only on API 26+.
            CreateNotificationChannel();

            // Inicialización de las BBDD.
            Inicializador.initDatabase();

            // Cargamos cartelito portada
            CargarFragmentPortada();

            // Definimos el contexto
            ComunicacionesClase.setContext(this);

            // Inicialización de los controles de esta activity.
            init();

            // Alarm polling while the alarm is armed (the flag is stored at exit and loaded by
            // initDatabase): started once here, as each start command starts another scan loop,
            // and when the alarm is armed (AlarmasFragmentPrincipal).
            if (clsEnvironment.Alarm_Service)
            {
                ServiceManager.startService(this);
                Linkers.Alarmas.LinkerAlarmManager.initAlarm(this, 30);
            }
        }

        /// <summary>
        /// Called after the state restore, so the hamburger icon matches the drawer. drawerToggle
        /// is created in init() during OnCreate and must already exist here.
        /// </summary>
        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
            // Habilitar la opción del icono del appbar para que muestre el menú de navegación primario, orientado a móviles y el
            // método de activación de este ícono la clase usada en el ActionBarDrawerToggle.
            drawerToggle.SyncState();
        }

        /// <summary>
        /// The new intent is not kept. Intent is null after this call, so later code must not
        /// assume it is set.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            // Actualizar el intent de esta actividad con el nuevo intent
            Intent = intent;

            // Limpiamos el intent actual, ya que solo se usa el intent para saber que hay un mensaje entrante en el Firebase Messaging.
            Intent = null;
        }

        /// <summary>
        /// Runs on every resume and decides what to show, in this order: the terms, then sign-in,
        /// then the one-time ecosystem load, then module access for the current home. Any exception
        /// sends the user to the login screen.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            try
            {
                InvalidateOptionsMenu(); // Funciona como el onCreateOptionsMenu, la app procede a cargar dinamicamente el Menú superior.
                ComunicacionesClase.setContext(this);
                int conditionsCount = ConditionsDatabase.GetDatabase().GetAll().Count();

                if (conditionsCount == 0)
                {
                    // With no conditions stored, nothing else runs on this resume, including the
                    // ecosystem load and the monitor services.
                    showConditions(); // Sí no hay términos y condiciones los presenta al detectar un inicio de la aplicación
                }
                else
                {
                    // BackPressed or InWhiteList skip all sign-in checks for one resume. Both
                    // flags are reset in the else branch.
                    if (!clsEnvironment.BackPressed &&
                        !clsEnvironment.InWhiteList) // Comprueba si el entorno está inciado o si es el primer evento que arranca la app.
                    {
                        // OnTrimMemory sets InBackground when the UI was hidden. Coming back from
                        // the background skips the sign-in checks, and the flag is reset further
                        // down.
                        if (!clsEnvironment.InBackground) // Comprueba si la app va a segundo plano.
                        {
                            if (UsuarioDatabase.GetDatabase().GetAll().Count() ==
                                0) //Comprueba si el usuario tiene sesión iniciada
                            {
                                loginDo(); // Sí el usuario no tiene sesión iniciada, procede a cargar la Actividad de Login.
                            }
                            else
                            {
                                ActiveUser = getUser();
                                //Lee datos del usuario activo
                                if (ActiveUser != null)
                                {
                                    // The login screen is shown only when no login is pending
                                    // (Login_Id 0) and no remembered active-user row exists for
                                    // this user.
                                    if (clsEnvironment.Login_Id == 0 &&
                                        ActiveUserDatabase.GetDatabase().Get(ActiveUser.Id_User) == null)
                                        loginDo(); //Sí la App no detecta datos del usuario activo procede a cargar el Login.
                                }
                                else
                                {
                                    loginDo(); //Sí la App no detecta el usuario activo procede a cargar el Login.
                                }
                            }
                        }
                    }
                    else
                    {
                        // Whitelist
                        clsEnvironment.BackPressed = false; // Este es el primer inicio de la App. después de una sesión fallida.
                        clsEnvironment.InWhiteList = false;
                        // After a skipped check with no loaded user, the whole task is closed.
                        if (clsEnvironment.Id == 0)
                        {
                            // FinishAffinity does not return early, so the rest of this method
                            // still runs on this resume.
                            FinishAffinity(); //Al detectar que no ha iniciado una sesión cierra la App por completo.
                        }
                    }

                    clsEnvironment.InBackground = false;
                    lock (Lock)
                    {
                        // Comprueba si la app se ha cerrado correctamente desde la última vez, y si esta correctamente vinculada en un usuario.
                        // En caso de que se presente esta situación, se ejecuta la Previa para actualizar la programación de viviendas, etc.
                        // Generalmente es el primer Login del sistema
                        if (clsEnvironment.LOCK_ECOSYSTEM && ActiveUser != null)
                        {
                            // The flag is cleared inside the lock before the load starts, so
                            // another OnResume cannot start a second load. ecosystemData sets it
                            // back to true if it throws.
                            clsEnvironment.LOCK_ECOSYSTEM = false;
                            //Actualizar datos de la app: Datos de vivienda, conexión, etc.
                            ecosystemData();
                        }
                    }

                    // Both monitor services start only when a user is loaded. OnPause stops them.
                    if (clsEnvironment.Id > 0) //Valida que el usuario tenga vivienda en el Ecosistema
                    {
                        System.Console.WriteLine("Vivienda actual: " + clsEnvironment.Home.ToString());
                        // Existe(Id, Home) is true when the user is an associate of the current
                        // home. Associates get Alarms and Integration disabled, with a suffix
                        // added to their text.
                        if (!AssociateDatabase.GetDatabase().Existe(clsEnvironment.Id, clsEnvironment.Home))
                        {
                            //Valida si el usuario no es asociado en la vivienda
                            //Habilita los accesos a los módulos
                            NavItemAlarm.Enabled = true;
                            TxtItemAlarms.Text = Resources.GetString(Resource.String.Ajustes_Item_Alarmas);

                            NavItemInt.Enabled = true;
                            TxtItemInt.Text = Resources.GetString(Resource.String.Ajustes_Item_Integration);

                            // Paints every item as inactive. ArrayNavItemActive keeps its value,
                            // so the highlight comes back with the next setNavItemApparence.
                            resetAllNavItemApparence(); //Modifica el estado visual del elemento de menú activo
                        }
                        else
                        {
                            //Deshabilita los accesos a los módulos sí el usuario es asociado
                            NavItemAlarm.Enabled = false;
                            TxtItemAlarms.Text = Resources.GetString(Resource.String.Ajustes_Item_Alarmas) + " " +
                                                 GetString(Resource.String.NoDisponible_Associate);

                            NavItemInt.Enabled = false;
                            TxtItemInt.Text = Resources.GetString(Resource.String.Ajustes_Item_Integration) + " " +
                                              GetString(Resource.String.NoDisponible_Associate);

                            resetAllNavItemApparence(); //Modifica el estado visual del elemento de menú activo
                        }

                        // Arranca el servicio de monitor de conexión de la vivienda
                        StartService(HomeConServiceStart);

                        // Arranca el servicio de monitor para el estado de Windows Desconectada
                        StartService(WinDiscServiceStart);

                        // BlickService loops while Connection_Service is set; Dispose clears it.
                        clsEnvironment.Connection_Service = true;
                        StartService(new Intent(this, typeof(Core.Background.BlickState.BlickService)));
                        StartService(new Intent(this, typeof(PingService)));
                    }
                }
            }
            // En caso de que detecte una excepción en el sistema cierra la sesión local del usuario
            // y presenta el Login
            catch
            {
                // Any failure while checking the session falls back to the login screen.
                loginDo();
            }
        }

        /// <summary>
        /// Pairs with OnResume, so the two monitor services run only while this activity is in the
        /// foreground. StopService on a service that is not running just returns false.
        /// </summary>
        protected override void OnPause()
        {
            try
            {
                base.OnPause();

                clsEnvironment.Exit = true; // Establece el flag de salir de la actividad

                // Detiene el servicio de monitor de conexión de la vivienda
                StopService(HomeConServiceStart);

                // Detiene el servicio de monitor para el estado de Windows Desconectada
                StopService(WinDiscServiceStart);

                // Only asks the Java runtime to collect. It does not wait for a collection to
                // happen.
                Java.Lang.Runtime.GetRuntime().Gc();
            }
            catch
            {
                base.OnPause();
            }
        }

        public override void OnTrimMemory(TrimMemory Level)
        {
            base.OnTrimMemory(Level);

            // UiHidden arrives when all of the app's UI goes out of view. The flag is set only
            // while a user is loaded. OnResume reads it and resets it.
            if (TrimMemory.UiHidden.Equals(Level) && clsEnvironment.Id > 0)
                clsEnvironment.InBackground = true; // La app va a segundo plano.
        }

        protected override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                if (!IsChangingConfigurations)
                    Dispose();
            }
            catch
            {
            }
        }

        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            base.OnPrepareOptionsMenu(menu);
            // Returning true keeps the menu shown.
            return true;
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            try
            {
                // Kept for loadCover, which rebuilds the menu by calling this method again on the
                // same menu.
                MenuRef = menu;
                // Clearing first stops items being added twice when this method runs again.
                menu.Clear();
                MenuInflater.Inflate(Resource.Menu.principal, menu); // Cargamos los items del menú a nivel de Aplicación: esquina superior derecha.
                return true;
            }
            catch
            {
                return base.OnCreateOptionsMenu(menu);
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The hamburger button opens and closes the drawer before any menu item is handled.
            if (drawerToggle.OnOptionsItemSelected(item))
            {
                return true;
            }

            switch (item.ItemId)
            {
                //¿Motivo?: Sí la App no ha cerrado correctamente, y se pretende acceder a la portada del Ecosistema la App presentaba un error,
                //          esta función permite subsanar el problema y dar acceso a la Portada de la App sin necesidad de eliminar la App y
                //          volver a descargar la aplicación.
                case Resource.Id.action_cover:
                    return loadCover();

                //¿Motivo?: Visualizar el usuario activo en el Ecosistema
                case Resource.Id.action_user:
                    return loadUser();

                //Actualiza los datos del Ecosistema desde el backend.
                case Resource.Id.action_update:
                    UpdateService service = new UpdateService(this, this, false);
                    try
                    {
                        // The thread-pool executor runs this task alongside other AsyncTasks
                        // instead of queueing it behind them. If that call throws, Execute is
                        // used.
                        service.ExecuteOnExecutor(AsyncTask.ThreadPoolExecutor);
                    }
                    catch
                    {
                        service.Execute();
                    }

                    return true;

                //Eliminar el usuario activo en el ecosistema del cliente.
                case Resource.Id.action_delete:
                    confirm_Delete();
                    return true;

                //Desconectar el usuario de una vivienda
                case Resource.Id.action_leave:
                    try
                    {
                        // Leaving a home is offered only to users who are not associates of it.
                        // Returning false leaves the item unhandled.
                        if (!AssociateDatabase.GetDatabase()
                                .Existe(clsEnvironment.Id, clsEnvironment.Home)) //Valida si el usuario no es asociado
                        {
                            return changeFragment(new LeaveFragmentPrincipal());
                        }

                        return false;
                    }
                    catch
                    {
                        return false;
                    }

                //Executa el cierre de sesión significa que la App deja de aceptar comandos y pasa a presentar la Activity del Login nuevamente
                //Cierre de la sesión en el ecosistema del cliente.
                case Resource.Id.action_logout:
                    try
                    {
                        ISharedPreferencesEditor editor = Application.Context
                            .GetSharedPreferences("Users", FileCreationMode.Private).Edit();
                        // Storing the current Id as OldUser on sign-out has two effects.
                        // StoreToken sees no change of user when the same user signs back in. It
                        // re-registers when a different user signs in.
                        editor.PutInt("OldUser", clsEnvironment.Id);
                        editor.Apply();
                        clsEnvironment.reset();

                        // Pops every fragment added under the back stack name "Main", including
                        // the first one, before the login screen opens. This activity stays in the
                        // task.
                        SupportFragmentManager.PopBackStack("Main",
                            Convert.ToInt32(PopBackStackFlags.Inclusive));
                        Intent ILogin = new Intent(this, typeof(LoginActivity));

                        StartActivity(ILogin);
                        return true;
                    }
                    catch
                    {
                        return true;
                    }

                //Cierra la App por completo.
                case Resource.Id.action_exit:
                    FinishAffinity();
                    return true;

                //¿Motivo?: Presentar los datos de la aplicación: versión y dirección MAC.
                case Resource.Id.app_info:
                    AlertDialog.Builder dialog = new AlertDialog.Builder(this);
                    dialog.SetTitle(GetString(Resource.String.action_info));
                    // AppVersion and macaddress are concatenated as they are. A null value shows
                    // as an empty string.
                    dialog.SetMessage(
                        GetString(Resource.String.action_info_app) + AppVersion + GetString(Resource.String.action_info_app2) + macaddress);
                    dialog.SetCancelable(true);
                    dialog.SetNeutralButton(GetString(Resource.String.Btn_Cerrar), delegate(object senderAlert, DialogClickEventArgs args)
                    {
                    });
                    dialog.Create().Show();
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        private bool loadUser()
        {
            try
            {
                AlertDialog.Builder dialog = new AlertDialog.Builder(this);
                dialog.SetTitle(GetString(Resource.String.action_user_info));

                dialog.SetNegativeButton(GetString(Resource.String.Btn_Volver), delegate(object senderAlert, DialogClickEventArgs args)
                {
                });

                // The user name is shown only while a user is loaded (Id > 0).
                if (clsEnvironment.Id > 0)
                    dialog.SetMessage(clsEnvironment.User);
                else
                    dialog.SetMessage(GetString(Resource.String.Error_User));

                dialog.Create().Show();
                return true;
            }
            catch
            {
                return false;
            }
        }

        private bool loadCover()
        {
            try
            {
                OnCreateOptionsMenu(MenuRef);
                for (int i = 0; i <= SupportFragmentManager.BackStackEntryCount; i++)
                    SupportFragmentManager.PopBackStack();
                CargarFragmentPortada();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// Define la acción a realizar al cliquear un ítem de la toolbar inferior
        public void ToolbarBottom_MenuItemClick(object sender, Toolbar.MenuItemClickEventArgs e)
        {
            var actual = SupportFragmentManager.FindFragmentById(Resource.Id.frliHomeContentFast) == null
                ? SupportFragmentManager.FindFragmentById(Resource.Id.FragmentContainer) : null; // obtengo el fragment actual
            // A screen made of pages (window editor) passes the items to its page; a sub-screen that
            // a settings screen opens in its own container gets them too, and so does the step on
            // screen of the wizard opened over any screen (frliHomeContentFast).
            var fragment = actual as IToolBarListener ?? actual?.ChildFragmentManager.Fragments.OfType<IToolBarListener>().LastOrDefault()
                ?? SupportFragmentManager.Fragments.OfType<IToolBarListener>().LastOrDefault();
            if (fragment != null)
            {
                fragment.ToolbarBottom_MenuItemClick(sender, e); // se lo paso a su método implementado
            }
        }

        private async void InternetStatus_Click(object sender, EventArgs e)
        {
            if (await ComunicacionesClase.TestPingAsync(clsEnvironment.Ip_Internet))
            {
                ImgInternetStatus.SetImageResource(Resource.Drawable.OnlineUx);
                Toast.MakeText(this, GetString(Resource.String.ConInternet), ToastLength.Short).Show();
            }
            else
            {
                ImgInternetStatus.SetImageResource(Resource.Drawable.OfflineUx);
                Toast.MakeText(this, GetString(Resource.String.NoConInternet), ToastLength.Short).Show();
            }
        }

        private async void LocalStatus_Click(object sender, EventArgs e)
        {
            // Refreshes the state that isLocalStatus reads, so it must be awaited first.
            await ComunicacionesClase.ComprobarComunicacionesAsync();
            if (ComunicacionesClase.isLocalStatus())
            {
                ImgLocalStatus.SetImageResource(Resource.Drawable.LocalNetworkOn);
                Toast.MakeText(this, GetString(Resource.String.ConRedLocal), ToastLength.Short).Show();
            }
            else
            {
                ImgLocalStatus.SetImageResource(Resource.Drawable.LocalNetworkOff);
                Toast.MakeText(this, GetString(Resource.String.NoConRedLocal), ToastLength.Short).Show();
            }
        }

        /// Carga del diálogo con el modo de administrar las vinculaciones (VL + EXISTENTES)
        public void LoadDialogFragmentWizard()
        {
            try
            {
                // Ciierro DialogFragmentWizard si está abierto
                FragmentManager fm = SupportFragmentManager;
                FragmentTransaction ftw = fm.BeginTransaction();
                // Any wizard already shown under the "wizard" tag is removed in the same
                // transaction, so only one wizard is on screen. AddToBackStack lets Back close it.
                // Show commits the transaction.
                Fragment prevw = fm.FindFragmentByTag("wizard");

                if (prevw != null)
                {
                    ftw.Remove(prevw);
                }

                ftw.AddToBackStack(null);
                DialogFragmentWizardStart newFragw = DialogFragmentWizardStart.NewInstance(null);
                newFragw.Section = 1;
                newFragw.Show(ftw, "wizard"); // Wizard
                BottomToolbar.Menu.FindItem(Resource.Id.ItemWizard).SetIcon(Resource.Drawable.WizardBlue);
            }
            catch
            {
            }
        }

        private void BtnWizard_Click(object sender, EventArgs e)
        {
            LoadDialogFragmentWizard();
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
        }

        public override void OnConfigurationChanged(
            Android.Content.Res.Configuration newConfig) // Evento de Cambio de Configuración:
        {
            base.OnConfigurationChanged(newConfig);
            // The toggle needs configuration changes to redraw its indicator.
            drawerToggle.OnConfigurationChanged(newConfig);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions,
            [Android.Runtime.GeneratedEnum] Permission[] grantResults)
        {
            // Forwards the results to Xamarin.Essentials so its pending permission requests
            // complete.
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /*Listento de items del Menú de navegación lateral izquierdo*/
        /*Permite la navegación entre las principales funciones de la App*/
        public void ListDrawerItem_Click(object sender, EventArgs e)
        {
            if (clsEnvironment.Id > 0)
            {
                AndroidX.Fragment.App.Fragment frag = null;
                var il = (RelativeLayout)sender;
                var activeFragment = "Main";
                switch (il.Id)
                {
                    case Resource.Id.NavItemHome:
                        frag = new ViviendasFragmentRecycler();
                        setActiveNavItem(0);
                        setNavItemApparence();
                        break;
                    case Resource.Id.NavItemRoom:
                        frag = new HabitacionesFragmentPrincipal();
                        setActiveNavItem(1);
                        setNavItemApparence();
                        break;
                    case Resource.Id.NavItemWindow:
                        frag = new VentanasFragmentPrincipal();
                        setActiveNavItem(2);
                        setNavItemApparence();
                        break;
                    case Resource.Id.NavItemAjustes:
                        frag = new AjustesFragmentPrincipal();
                        setActiveNavItem(3);
                        setNavItemApparence();
                        break;
                    case Resource.Id.NavItemAlarm:
                        frag = new AlarmasFragmentPrincipal();
                        setActiveNavItem(4);
                        setNavItemApparence();
                        break;
                    case Resource.Id.NavItemInt:
                        frag = new AjustesIntegrationFragmentPrincipal();
                        setActiveNavItem(5);
                        setNavItemApparence();
                        break;
                    default:
                        break;
                }

                // Popping "Main" inclusive before adding a new entry under the same name keeps at
                // most one navigation fragment on the back stack. Back then returns to the cover.
                SupportFragmentManager.PopBackStack(activeFragment,
                    Convert.ToInt32(PopBackStackFlags.Inclusive));
                SupportFragmentManager.BeginTransaction()
                    .Replace(Resource.Id.FragmentContainer, frag)
                    .AddToBackStack(activeFragment)
                    .Commit();
                // sifl is the drawer panel that holds the navigation items.
                drawerLayout.CloseDrawer(sifl);
            }
            else
            {
                Toast.MakeText(this, clsErrorCode.getErrorMessage(785), ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Actions when the connection changes.
        /// </summary>
        public async void Connectivity_ConnectivityChanged(object sender, ConnectionStatus e)
        {
            // The icons are refreshed first. A full update runs only when the ping answers and
            // CONEXION_ACTUAL is not zero.
            await ConfigureNetworkStatusIconsAsync();
            await ComunicacionesClase.ComprobarComunicacionesAsync();

            if (ComunicacionesClase.isConexion())
            {
                // Realizar la Tarea 1er Plano:
                if (await ComunicacionesClase.TestPingAsync(clsEnvironment.Ip_Internet) &&
                    ComunicacionesClase.CONEXION_ACTUAL != 0) //Detecta si hay comunicaciones con el servidor cloud
                {
                    UpdateService service = new UpdateService(this, this, true);
                    try
                    {
                        service.ExecuteOnExecutor(AsyncTask.ThreadPoolExecutor);
                    }
                    catch
                    {
                        service.Execute();
                    }
                }
            }
        }

        /// <summary>
        /// Configures the network connectivity status icons.
        ///
        /// Esta función se encarga de configurar el estado de los iconos de conectividad de red.
        /// Muestra los iconos correspondientes en la interfaz de usuario de la aplicación en función
        /// de si está conectado a internet y/o a la red local.
        /// </summary>
        /// <returns>The network status icons async.</returns>
        public async Task ConfigureNetworkStatusIconsAsync()
        {
            await ComunicacionesClase.ComprobarComunicacionesAsync();
            // Without any connection both icons go off without a ping.
            if (ComunicacionesClase.isConexion())
            {
                bool NetworkConnection = await ComunicacionesClase.TestPingAsync(clsEnvironment.Ip_Internet);
                ToggleInternetStatusItem(NetworkConnection);
                bool LocalConnection = ComunicacionesClase.isLocalStatus();
                ToggleLocalStatusItem(LocalConnection);
            }
            else
            {
                ToggleInternetStatusItem(false);
                ToggleLocalStatusItem(false);
            }
        }

        public void ToggleInternetStatusItem(bool internetStatus)
        {
            if (!internetStatus)
                ImgInternetStatus.SetImageResource(Resource.Drawable.OfflineUx);
            else
                ImgInternetStatus.SetImageResource(Resource.Drawable.OnlineUx);
        }

        public void ToggleLocalStatusItem(bool localStatus)
        {
            if (!localStatus)
                ImgLocalStatus.SetImageResource(Resource.Drawable.LocalNetworkOff);
            else
                ImgLocalStatus.SetImageResource(Resource.Drawable.LocalNetworkOn);
        }

        /// <summary>
        /// Verifica que las notificaciones del usuario tengan versión y entorno informados.
        /// </summary>
        /// <param name="IdUser"></param>
        /// <returns></returns>
        private bool NTPropertiesInitState(int IdUser)
        {
            bool state = true;
            var list = NotificationDatabase.GetDatabase().GetAll();
            if (list != null)
            {
                var not = list.ToList();
                foreach (NotificationTable notification in not)
                {
                    if (notification.Id_User == IdUser)
                    {
                        if (notification.Version == 0 || string.IsNullOrEmpty(notification.Env))
                        {
                            state = false;
                            break;
                        }
                    }
                }
            }

            return state;
        }

        /// <summary>
        /// Re-registers the push token only when there is a connection and one of these holds: a
        /// new device token was flagged, the user has no notification row, one of the user's rows
        /// lacks Version or Env, or the user stored under "OldUser" differs from the current one.
        /// Returns true when nothing needed doing, including when there is no connection.
        /// </summary>
        private bool StoreToken()
        {
            try
            {
                if (ComunicacionesClase.isConexion())
                {
                    ISharedPreferences preferencias =
                        Application.Context.GetSharedPreferences("Users", FileCreationMode.Private);
                    //¿Motivo?: Detecta situaciones en las que puede verse afectado el token.
                    int OldUser = preferencias.GetInt("OldUser", 0);
                    if (clsEnvironment.NewDeviceToken ||
                        !NotificationDatabase.GetDatabase().Exist(clsEnvironment.Id) ||
                        !NTPropertiesInitState(clsEnvironment.Id) || OldUser != clsEnvironment.Id)
                    {
                        // Null when no token has been saved under "PushInstanceToken". It is
                        // passed on unchanged either way.
                        string refreshedToken =
                            Application.Context.GetSharedPreferences("Tokens", FileCreationMode.Private)
                                .GetString("PushInstanceToken", null);

                        ISharedPreferences preferences = Application.Context
                            .GetSharedPreferences("Notifications", FileCreationMode.Private);
                        //Registrar Push Notifications
                        try
                        {
                            // Regsitra el token.
                            LinkerRegisterNotification.registerDo(refreshedToken, "android", this, null);
                            bool inactiveNotification = preferences.GetBoolean("InactiveNotification", false);
                            // With "InactiveNotification" set, the token is registered but the
                            // refresh call is skipped. The same token is passed as both the old
                            // and the new value.
                            if (!inactiveNotification)
                                LinkerRefreshNotification.refreshDo(refreshedToken, refreshedToken, "android", this,
                                    null);

                            // Actualiza si existe la info
                            if (NotificationDatabase.GetDatabase().Exist(clsEnvironment.Id))
                            {
                                clsEnvironment.NewDeviceToken = false;
                            }

                            // Written only after the register calls return without throwing. A
                            // failed attempt leaves the OldUser mismatch in place, so the next
                            // call tries again.
                            var editor = preferencias.Edit();
                            editor.PutInt("OldUser", clsEnvironment.Id);
                            editor.Apply();
                        }
                        catch
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Comprueba si el dispositivo soporta las Play Services y, en ese caso
        /// si la versión instalada es la correcta.
        /// Sí no está soportada cierra la aplicación.
        /// </summary>
        /// <returns></returns>
        public bool IsPlayServicesAvailable()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                    System.Console.WriteLine(GoogleApiAvailability.Instance.GetErrorString(resultCode));
                else
                {
                    System.Console.WriteLine("This device is not supported");
                    Finish();
                }

                return false;
            }
            else
            {
                System.Console.WriteLine("Google Play Services is available.");
                return true;
            }
        }

        /// <summary>
        /// Create notification channel.
        /// </summary>
        private void CreateNotificationChannel()
        {
            // Notification channels exist from API 26 on.
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                // No hay canales de notificación antes de Oreo (8).
                return;
            }

            var audioAttributes = new AudioAttributes.Builder()
                .SetContentType(AudioContentType.Sonification)
                .SetUsage(AudioUsageKind.Alarm)
                .Build();
            Android.Net.Uri defaultSound =
                Android.Net.Uri.Parse("android.resource://" + this.ApplicationContext.PackageName + "/" + Resource.Raw
                    .computerbeep_42);

            // Once a channel with CHANNEL_ID exists, Android keeps its sound, vibration and
            // importance. Calling this again on each start leaves those settings as they are.
            NotificationChannel channel = new NotificationChannel(CHANNEL_ID, "FCM Notifications",
                NotificationImportance.Max)
            {
                // Configure the notification channel.
                Description = "Firebase Cloud Messages appear in this channel",
                LockscreenVisibility = NotificationVisibility.Public
            };
            channel.SetSound(defaultSound, audioAttributes);
            channel.EnableVibration(true);

            var notificationManager =
                (NotificationManager)GetSystemService(NotificationService);
            // If the notification service is not returned, no channel is created.
            notificationManager?.CreateNotificationChannel(channel);
        }

        /// <summary>
        /// Clears the "Main" fragments and opens the login screen on top of this activity.
        /// </summary>
        private bool loginDo()
        {
            try
            {
                // No user is loaded while the login screen is open, so this resume skips the
                // ecosystem load and Back from the login screen still closes the app.
                ActiveUser = null;
                SupportFragmentManager.PopBackStack("Main",
                    Convert.ToInt32(PopBackStackFlags.Inclusive));
                Intent ILogin = new Intent(this, typeof(LoginActivityPreferencias));
                StartActivity(ILogin);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private bool showConditions()
        {
            try
            {
                SupportFragmentManager.PopBackStack("Main", Convert.ToInt32(PopBackStackFlags.Inclusive));

                Intent IConditions = new Intent(this, typeof(ConditionsActivity));
                StartActivity(IConditions);

                return true;
            }
            catch
            {
                return false;
            }
        }

        private bool changeFragment(Fragment fragment)
        {
            try
            {
                SupportFragmentManager.PopBackStack("Main",
                    Convert.ToInt32(PopBackStackFlags.Inclusive));
                // Uses the same "Main" name as ListDrawerItem_Click, so fragments from both paths
                // replace each other on the back stack.
                SupportFragmentManager.BeginTransaction().Replace(Resource.Id.FragmentContainer, fragment)
                    .AddToBackStack("Main").Commit();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Obtiene la versión de esta Aplicación.
        /// </summary>
        private void GetVersionData()
        {
            try
            {
                AppVersion = new MyDeviceInfo(this).GetAppVersionInfo(false);
                macaddress = ((Android.Net.Wifi.WifiManager)GetSystemService(WifiService)).ConnectionInfo.MacAddress;
            }
            catch
            {
                AppVersion = GetString(Resource.String.Error_No_Disponible);
            }
        }

        /// <summary>
        /// Obtiene los datos del lenguaje en el que esta configurado el S.O.
        /// </summary>
        private void GetLangData()
        {
            try
            {
                // ToLanguageTags returns all configured locales, separated by commas, for example
                // "es-ES,en-US". If reading them fails, the fixed tag below is used.
                clsEnvironment.Lang = Resources.Configuration.Locales.ToLanguageTags();
            }
            catch
            {
                clsEnvironment.Lang = "en-UK";
            }
        }

        /// <summary>
        /// Recupera en caso de que exista el usuario activo y lo introduce en la BBDD de usuario activo.
        /// </summary>
        private bool setUserActive()
        {
            try
            {
                if (clsEnvironment.Remember && clsEnvironment.Login_Id > 0)
                {
                    ActiveUserDatabase.GetDatabase().EliminarAll();

                    ActiveUserTable activeUser = new ActiveUserTable();
                    activeUser.Id_User = clsEnvironment.Login_Id;
                    activeUser.User = clsEnvironment.Login_User;
                    ActiveUserDatabase.GetDatabase().Insertar(activeUser);
                }

                clsEnvironment.Login_Id = 0;
                clsEnvironment.Login_User = null;
                clsEnvironment.Remember = false;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Runs on a worker task started by loadHome, so it uses the blocking communications check.
        /// loadHome does not use its result.
        /// </summary>
        private bool setUserConnected()
        {
            try
            {
                ComunicacionesClase.ComprobarComunicaciones(); // Regsitra en el Ecosistema: El usuario está usnado el ECOSISTEMA
                // The connection is reported only when a home is loaded.
                if (clsEnvironment.Home > 0)
                    return LinkerUserConnected.set_Connected();
                return true;
            }
            catch
            {
                return false;
            }
        }

        private UsuarioTable getUser()
        {
            try
            {
                UsuarioTable user = new UsuarioTable();
                return UsuarioDatabase.GetDatabase().getActive();
            }
            catch
            {
                return null;
            }
        }

        private bool whiteList()
        {
            try
            {
                return true;
            }
            catch
            {
                clsEnvironment.InWhiteList = false;
                return false;
            }
        }

        /// <summary>
        /// Runs once each time clsEnvironment.LOCK_ECOSYSTEM is cleared in OnResume. The identity
        /// is copied first because StoreToken and loadHome both read clsEnvironment.Id.
        /// setUserActive comes last because it resets Login_Id, which the copy condition reads.
        /// OnResume checks that ActiveUser is not null before calling this.
        /// </summary>
        private bool ecosystemData()
        {
            try
            {
                // Because && binds tighter than ||, the session identity is copied from ActiveUser
                // in two cases: when no user is loaded yet, or when a different user is loaded and
                // a fresh login is pending. Example: Id 0 copies. Id 5 with ActiveUser 5 keeps
                // user 5. Id 5 with ActiveUser 9 and Login_Id 9 copies user 9.
                if (clsEnvironment.Id == 0 ||
                    clsEnvironment.Id > 0 && clsEnvironment.Id != ActiveUser.Id_User && clsEnvironment.Login_Id > 0)
                {
                    clsEnvironment.Id = ActiveUser.Id_User;
                    clsEnvironment.User = ActiveUser.User;
                    clsEnvironment.Pass = ActiveUser.Pass;
                    clsEnvironment.Pin = ActiveUser.Pin;
                    clsEnvironment.Puk = ActiveUser.Puk;
                }

                StoreToken();

                loadHome();
                if (clsEnvironment.Login_Id > 0)
                {
                    setUserActive();
                }

                return true;
            }
            catch
            {
                // Re-arms the flag so the next OnResume retries the whole load.
                clsEnvironment.LOCK_ECOSYSTEM = true;
                return false;
            }
        }

        private void CargarFragmentPortada()
        {
            //Cargamos el cartel de la portada del ECOSISTEMA 
            try
            {
                Fragment frag = new DrawerFragmentPortada();
                // Replaced without a back-stack entry, so popping the "Main" entries brings this
                // cover back.
                SupportFragmentManager.BeginTransaction().Replace(Resource.Id.FragmentContainer, frag)
                    .Commit();
            }
            catch
            {
            }
        }

        public bool NotificationState()
        {
            if (NotificationDatabase.GetDatabase().Exist(clsEnvironment.Id))
                return true;
            return false;
        }

        private void setNavItemApparence()
        {
            // -1 means no item is active.
            int iActiveNavItem = getActiveNavItem();
            resetAllNavItemApparence();
            switch (iActiveNavItem)
            {
                // Looks the same as after the reset above; Home is not highlighted.
                case -1:
                    //Sí no detecta ningún item activo muestra el estilo de visualización por defecto
                    //Fondo blanco
                    //Color de texto NEGRO
                    NavItemHome.SetBackgroundColor(Color.White);
                    TxtItemHome.SetTextColor(Color.Black);
                    break;
                case 0:
                    //Muestra el estilo del "HOME"
                    //Fondo GRIS
                    //Color de texto BLANCO
                    NavItemHome.SetBackgroundColor(Color.Gray);
                    TxtItemHome.SetTextColor(Color.White);
                    break;

                case 1:
                    //Mustra el estilo de "HABITACIONES"
                    NavItemRoom.SetBackgroundColor(Color.Gray);
                    TxtItemRoom.SetTextColor(Color.White);
                    break;
                case 2:
                    //Mustra el estilo de "VENTANAS"
                    NavItemWindow.SetBackgroundColor(Color.Gray);
                    TxtItemWindow.SetTextColor(Color.White);
                    break;
                case 3:
                    //Mustra el estilo de "AJUSTES"
                    NavItemSettings.SetBackgroundColor(Color.Gray);
                    TxtItemSettings.SetTextColor(Color.White);
                    break;
                case 4:
                    //Mustra el estilo de "ALARMAS"
                    NavItemAlarm.SetBackgroundColor(Color.Gray);
                    TxtItemAlarms.SetTextColor(Color.White);
                    break;
                case 5:
                    //Mustra el estilo de "INTEGRATION"
                    NavItemInt.SetBackgroundColor(Color.Gray);
                    TxtItemInt.SetTextColor(Color.White);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// For Pos 0 to 5 exactly one entry becomes true. Any other Pos clears them all, which
        /// getActiveNavItem reports as -1.
        /// </summary>
        private void setActiveNavItem(int Pos)
        {
            //Función que establece el estado seleccionado del elemento
            //TRUE: ACTIVO // FALSE: NO ACTIVO
            for (int i = 0; i < ArrayNavItemActive.Length; i++)
            {
                if (i == Pos)
                    ArrayNavItemActive[i] = true;
                else
                    ArrayNavItemActive[i] = false;
            }
        }

        /// <summary>
        /// Returns the index of the first true entry, or -1 if none is true. Example: {false,
        /// false, true, false, false, false} gives 2.
        /// </summary>
        private int getActiveNavItem()
        {
            bool BNavItemActive = false;
            int Pos = 0;
            //Función que identifica sí hay algún elemento activo del Menú lateral
            //Sí NO identifica ningún elemento del menú activo cambiar el estilo de presentación
            foreach (bool b in ArrayNavItemActive)
            {
                if (b == true)
                {
                    BNavItemActive = true;
                    break;
                }

                Pos++;
            }

            if (!BNavItemActive)
                return -1; //Ningún elemento está activo por tanto presenta vista de ítems del menú a nivel global
            else
                return Pos; //Devuelve el elemento a mostrar del Menú lateral a nivel global
        }

        private void resetAllNavItemApparence()
        {
            //Restablece todos los ítems del Menú lateral izquierdo
            //Presenta todos los elementos del menú con estilo: inactivos
            //Black: Inactivo foreColor: Fonde blanco
            NavItemHome.SetBackgroundColor(Color.White);
            TxtItemHome.SetTextColor(Color.Black);

            NavItemRoom.SetBackgroundColor(Color.White);
            TxtItemRoom.SetTextColor(Color.Black);

            NavItemWindow.SetBackgroundColor(Color.White);
            TxtItemWindow.SetTextColor(Color.Black);

            NavItemSettings.SetBackgroundColor(Color.White);
            TxtItemSettings.SetTextColor(Color.Black);

            NavItemAlarm.SetBackgroundColor(Color.White);
            NavItemInt.SetBackgroundColor(Color.White);

            // Associates see the Alarms and Integration text in light gray, matching the items
            // OnResume disables for them.
            if (!AssociateDatabase.GetDatabase().Existe(clsEnvironment.Id, clsEnvironment.Home))
            {
                TxtItemAlarms.SetTextColor(Color.Black);
            }
            else
            {
                TxtItemAlarms.SetTextColor(Color.LightGray);
            }

            if (!AssociateDatabase.GetDatabase().Existe(clsEnvironment.Id, clsEnvironment.Home))
            {
                TxtItemInt.SetTextColor(Color.Black);
            }
            else
            {
                TxtItemInt.SetTextColor(Color.LightGray);
            }
        }
        
        /// <summary>
        /// Gestiona la creación de cada uno de ítems que aparece en el menú lateral de navegación
        /// </summary>
        private void setListDrawer()
        {
            try
            {
                // These views are looked up inside sifl, so init() must find sifl first.
                NavItemHome = sifl.FindViewById<RelativeLayout>(Resource.Id.NavItemHome);
                NavItemRoom = sifl.FindViewById<RelativeLayout>(Resource.Id.NavItemRoom);
                NavItemWindow = sifl.FindViewById<RelativeLayout>(Resource.Id.NavItemWindow);
                NavItemSettings = sifl.FindViewById<RelativeLayout>(Resource.Id.NavItemAjustes);
                NavItemAlarm = sifl.FindViewById<RelativeLayout>(Resource.Id.NavItemAlarm);
                NavItemInt = sifl.FindViewById<RelativeLayout>(Resource.Id.NavItemInt);

                TxtItemHome =
                    NavItemHome.FindViewById<TextView>(Resource.Id
                        .txtDrawerItem); // Cada Item del Menú está compuesto por subcomponentes.
                TxtItemRoom = NavItemRoom.FindViewById<TextView>(Resource.Id
                    .txtDrawerItem2); // Cada Item del Menú está compuesto por subcomponentes.
                TxtItemWindow = NavItemWindow.FindViewById<TextView>(Resource.Id
                    .txtDrawerItem3); // Cada Item del Menú está compuesto por subcomponentes.
                TxtItemSettings = NavItemSettings.FindViewById<TextView>(Resource.Id
                    .txtDrawerItem4); // Cada Item del Menú está compuesto por subcomponentes.
                // Alarms uses txtDrawerItem6 and Integration uses txtDrawerItem5, so the suffixes
                // do not follow the menu order.
                TxtItemAlarms = NavItemAlarm.FindViewById<TextView>(Resource.Id
                    .txtDrawerItem6); // Cada Item del Menú está compuesto por subcomponentes.
                TxtItemInt = NavItemInt.FindViewById<TextView>(Resource.Id
                    .txtDrawerItem5); // Cada Item del Menú está compuesto por subcomponentes.

                // All entries are false at start, so this paints the default look.
                setNavItemApparence();

                NavItemHome.Click += ListDrawerItem_Click;
                NavItemRoom.Click += ListDrawerItem_Click;
                NavItemWindow.Click += ListDrawerItem_Click;
                NavItemSettings.Click += ListDrawerItem_Click;
                NavItemAlarm.Click += ListDrawerItem_Click;
                NavItemInt.Click += ListDrawerItem_Click;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Inicializa el drawerlayout que gestiona el menú lateral de navegación
        /// </summary>
        private void setDrawerLayout()
        {
            try
            {
                // SupportActionBar is used below, so setToolBar must run before this.
                drawerLayout = FindViewById<AndroidX.DrawerLayout.Widget.DrawerLayout>(Resource.Id.OpenHomeDrawerLayout);

                // Crear una instancia de MyActionBarDrawerToggle, configurándola para interceptar la acción del botón Hamburguesa.
                drawerToggle = new MyActionBarDrawerToggle(this, drawerLayout, Resource.Drawable.appbarbuttonMenu,
                    Resource.String.openDrawer, Resource.String.closeDrawer);

                // Habilitar la opción del icono del appbar para que muestre el menú de navegación primario, orientado a móviles y el
                // método de activación de este ícono la clase usada en el ActionBarDrawerToggle.
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                SupportActionBar.SetHomeButtonEnabled(true);


                // Configurar la escucha creación drawerToggle, de respuesta para la apertura/cierre del DrawerLayout.
                drawerLayout.AddDrawerListener(drawerToggle);
            }
            catch
            {
            }
        }

        private void setToolBar()
        {
            try
            {
                toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
                toolbar.SetTitleTextColor((int)Color.White);
                // Must come before any use of SupportActionBar, here and in setDrawerLayout.
                SetSupportActionBar(toolbar);
                SupportActionBar.SetDisplayHomeAsUpEnabled(Boolean.Parse("true"));
                SupportActionBar.SetHomeButtonEnabled(Boolean.Parse("true"));
            }
            catch
            {
            }
        }

        private void init()
        {
            // The order matters in three ways: setListDrawer searches inside sifl, setDrawerLayout
            // needs the action bar set up by setToolBar, and the service intents must exist before
            // OnResume and OnPause use them.
            sifl = FindViewById<DrawerFrameLayout>(Resource.Id.ListContainerContainer);

            BtnWizard = FindViewById<ImageButton>(Resource.Id.FBWizard);
            BtnWizard.Click += BtnWizard_Click;

            setToolBar();
            setListDrawer();
            setDrawerLayout();
            InitBottomToolBar();
            InitHomeConService();
            InitWinDiscService();
        }
        
        /// <summary>
        /// Inicializa el servicio de monitorización del estado del aro central de la vivienda
        /// </summary>
        public void InitHomeConService()
        {
            // Only builds the intent. OnResume starts the service and OnPause stops it.
            HomeConServiceStart = new Intent(this, typeof(HomeConnectionService));
        }

        
        /// <summary>
        /// Inicializa el servicio de monitorización del estado de vinculación de ventanas en el ECOSISTEMA
        /// en el sistema basado en Windows Desconectada.
        /// </summary>
        public void InitWinDiscService()
        {
            // Only builds the intent. OnResume starts the service and OnPause stops it.
            WinDiscServiceStart = new Intent(this, typeof(WinDisconnectedService));
        }

        /// <summary>
        /// Inicialización de el ToolBar que aparece en la parte inferior
        /// </summary>
        private void InitBottomToolBar()
        {
            // The connectivity handler subscribed below uses ImgInternetStatus and ImgLocalStatus,
            // so those views are found before it is attached.
            BottomToolbar = FindViewById<Toolbar>(Resource.Id.ToolbarBottom);
            ImgInternetStatus = FindViewById<ImageButton>(Resource.Id.ImgIntStatus);
            ImgLocalStatus = FindViewById<ImageButton>(Resource.Id.ImgLocalStatus);

            BottomToolbar.InflateMenu(Resource.Menu.toolbar_main_bottom);
            BottomToolbar.MenuItemClick += ToolbarBottom_MenuItemClick;
            ToolbarBottomHeight = BottomToolbar.ContentInsetStartWithNavigation;

            // Monitor de cambios de estado de la red en la app.
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

            // Configurar los listeners para los íconos de estado
            ImgInternetStatus.Click += InternetStatus_Click;
            ImgLocalStatus.Click += LocalStatus_Click;
        }

        // Función que carga la vivienda activa en Core.Environment.clsEnvironment
        public bool loadHome()
        {
            try
            {
                ViviendaTable home = ViviendaDatabase.GetDatabase().getHomeUserActive(clsEnvironment.Id);
                if (home != null)
                {
                    clsEnvironment.Home = home.Id_Home;
                    clsEnvironment.HomeToken = home.HomeKey;
                    clsEnvironment.HexaToken = home.HexaToken;
                    loadEnvironment(true);
                }
                else
                {
                    loadEnvironment(false);
                }

                // Registra en el controlador del Backend: El usuario actual está usando el ECOSISTEMA
                Task UCT = new Task(() => { setUserConnected(); });
                UCT.Start();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Vinculación de propiedades y actualizaciones generales del ecosistema en el smartphone
        /// </summary>
        private bool loadEnvironment(bool Home)
        {
            try
            {
                ComunicacionesClase.ComprobarComunicaciones();
                // Without a connection nothing is requested. True is returned either way unless
                // something throws.
                if (ComunicacionesClase.isConexion())
                {
                    if (!Home) // Vinculación en caso de que el teléfono no tenga la info de la vivienda
                    {
                        UpdateService service = new UpdateService(this, this, false);
                        try
                        {
                            service.ExecuteOnExecutor(AsyncTask.ThreadPoolExecutor);
                        }
                        catch
                        {
                            service.Execute();
                        }
                    }
                    else
                    {
                        UpdateHome service = new UpdateHome(this, clsEnvironment.Home);
                        try
                        {
                            service.ExecuteOnExecutor(AsyncTask.ThreadPoolExecutor);
                        }
                        catch
                        {
                            service.Execute();
                        }
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The user is deleted only through the positive button. Cancel shows message 759.
        /// </summary>
        public bool confirm_Delete() // Eliminar Usuario del ecosistema del cliente.
        {
            try
            {
                AlertDialog.Builder dialog = new AlertDialog.Builder(this);
                dialog.SetTitle(Resource.String.action_delete_txt);
                dialog.SetMessage(Resource.String.action_del_1);
                dialog.SetCancelable(true);
                dialog.SetPositiveButton(Resource.String.Btn_Aceptar, delegate(object senderAlert, DialogClickEventArgs args)
                {
                    delete_Do();
                });
                dialog.SetNegativeButton(Resource.String.Btn_Cancelar, delegate(object senderAlert, DialogClickEventArgs args)
                {
                    cancelOp();
                });
                dialog.Create().Show();
                return true;
            }
            catch
            {
                return false;
            }
        }

        private bool cancelOp()
        {
            try
            {
                Toast.MakeText(this, clsErrorCode.getErrorMessage(759), ToastLength.Long).Show();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Needs a connection; otherwise message 755 is shown. Local data is removed only after the
        /// server delete succeeds. On failure the server's message is shown and nothing local
        /// changes.
        /// </summary>
        private void delete_Do()
        {
            ComunicacionesClase.ComprobarComunicaciones();
            if (ComunicacionesClase.isConexion())
            {
                if (LinkerDeleteUser.delete_Do()) //Realiza el proceso de eliminación del usuario en nuestro Ecosistema.
                {
                    UsuarioTable userTable = new UsuarioTable(); //Elimina registro de usuario en BBDD local.
                    userTable.Active = UsuarioTable.ACTIVE;
                    userTable.Id_User = clsEnvironment.Id;
                    userTable.Pin = clsEnvironment.Pin;
                    userTable.Puk = clsEnvironment.Puk;
                    userTable.User = clsEnvironment.User;
                    userTable.Pass = clsEnvironment.Pass;

                    // The row to remove is rebuilt from the session values.
                    UsuarioDatabase.GetDatabase().Eliminar(userTable);

                    //Limpia datos "actualizables" del Environmnet
                    clsEnvironment.Id = 0;
                    clsEnvironment.Pin = null;
                    clsEnvironment.Puk = null;
                    clsEnvironment.User = null;
                    clsEnvironment.Pass = null;

                    Toast.MakeText(this, GetString(Resource.String.IDas_Sesion), ToastLength.Long).Show();

                    SupportFragmentManager.PopBackStack("Main", Convert.ToInt32(PopBackStackFlags.Inclusive));
                    Intent ILogin = new Intent(this, typeof(LoginActivityPreferencias));
                    StartActivity(ILogin);
                }
                else
                {
                    Toast.MakeText(this, LinkerDeleteUser.Error_Message, ToastLength.Long).Show();
                }
            }
            else
            {
                Toast.MakeText(this, clsErrorCode.getErrorMessage(755), ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Persists the service flags, releases the views and then ends the process. The
        /// EnvironmentTable row is written before Connection_Service and Alarm_Service are set to
        /// false below, so the stored row keeps the values in effect at shutdown. The table is
        /// emptied with EliminarAll before the new row is inserted.
        /// </summary>
        public void Dispose()
        {
            clsEnvironment.InBackground = false;

            EnvironmentTable environment = new EnvironmentTable();
            environment.Connection_Service = clsEnvironment.Connection_Service;
            environment.Connection_Service_Continue = clsEnvironment.Connection_Service_Continue;
            environment.Alarm_Service = clsEnvironment.Alarm_Service;
            environment.Alarm_Service_Continue = clsEnvironment.Alarm_Service_Continue;
            environment.END_Alarm_Service = clsEnvironment.END_Alarm_Service;
            environment.END_Connection_Service = clsEnvironment.END_Connection_Service;
            EnvironmentDatabase.GetDatabase().EliminarAll();
            EnvironmentDatabase.GetDatabase().Insertar(environment);

            //menu
            try
            {
                toolbar.Dispose();
                BottomToolbar.Dispose();
                BottomToolbar.MenuItemClick -= ToolbarBottom_MenuItemClick;
                BtnWizard.Click -= BtnWizard_Click;
            }
            catch
            {
            }

            try
            {
                drawerToggle.Dispose();
            }
            catch
            {
            }

            try
            {
                NavItemHome.Dispose();
                NavItemRoom.Dispose();
                NavItemWindow.Dispose();
                NavItemSettings.Dispose();
                NavItemAlarm.Dispose();
                NavItemInt.Dispose();

                TxtItemHome.Dispose();
                TxtItemRoom.Dispose();
                TxtItemWindow.Dispose();
                TxtItemSettings.Dispose();
                TxtItemAlarms.Dispose();
                TxtItemInt.Dispose();

                BtnWizard.Dispose();
            }
            catch
            {
            }

            try
            {
                Resources.GetDrawable(Resource.Layout.DrawerFragmentPortada).Dispose();
                Resources.GetLayout(Resource.Layout.bottom_toolbar).Dispose();
                Resources.GetLayout(Resource.Layout.ConditionRow).Dispose();
                Resources.GetLayout(Resource.Layout.FragmentContainer).Dispose();
            }
            catch
            {
            }

            clsEnvironment.Connection_Service = false;
            clsEnvironment.Alarm_Service = false;

            toolbar = null;
            NavItemHome = null;
            NavItemRoom = null;
            NavItemWindow = null;
            NavItemSettings = null;
            NavItemAlarm = null;
            NavItemInt = null;
            TxtItemHome = null;
            TxtItemRoom = null;
            TxtItemWindow = null;
            TxtItemSettings = null;
            TxtItemAlarms = null;
            TxtItemInt = null;
            BtnWizard = null;
            drawerToggle = null;

            GC.Collect();

            try
            {
                // Ends the whole app process, so nothing else in this process runs after this
                // activity's OnDestroy.
                Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
            }
            catch
            {
            }
        }
    }
}
