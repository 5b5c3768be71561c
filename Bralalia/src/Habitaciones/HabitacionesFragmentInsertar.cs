using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using AndroidX.Fragment.App;
using Android.Content.PM;
using Android.Webkit;
using Android.Util;

using Modelo.Habitaciones;

using Bralalia.Habitaciones.Utils;
using Bralalia.Comunicaciones;
using AndroidX.AppCompat.Widget;
using Core.Errors;
using Core.Environment;

using Android.Views.Animations;

using AlertDialog = Android.App.AlertDialog;
using Activity = Android.App.Activity;

namespace Bralalia.Habitaciones
{
    /// <summary>
    /// Screen for adding a new room to the home currently selected in clsEnvironment.Home.
    /// </summary>
    public class HabitacionesFragmentInsertar : AndroidX.Fragment.App.Fragment, IToolBarListener
    {
        public EditText txtNombre;
        public EditText txtDescripcion;

        private int codigo_autonumerico;

        public HabitacionesAdaptadorRecycler adaptador;

        Activity activity;

        public int Id_Home = 0;
        // Herramienta que al cargar el Bottom Toolbar, permite obtener el evento o iniciar operaciones del mismo en el Acticity principal
        public DrawerActivityPrincipal MainActivity;
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.layout_room_insertar, container, false);
            init(view);
            HasOptionsMenu = true;
            InitBottomToolBar(Resource.Menu.toolbar_menu_room_add); // Llamo al metodo de iniciar el Bottoms Toolbar

            return view;
        }

        public override void OnAttach(Android.Content.Context activity)
        {
            base.OnAttach(activity);
            this.activity = (Activity)activity;
        }

        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();

                // Only the insert group is removed here, with no check that it is present. A
                // failure is swallowed by the catch.
                MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.grupo_room_insert);

                this.Dispose();
            }
            catch
            {

            }
        }

        /// <summary>
        /// The add menu reuses the save id from the edit screen. Any other item is ignored.
        /// </summary>
        public void ToolbarBottom_MenuItemClick(object sender, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e)
        {
            if (e.Item.ItemId == Resource.Id.bottom_menu_save_room_edit)
            {
                try
                {
                    SaveDo();
                }
                catch
                {

                }
            }
        }

        // Inicializaciones de datos o relaciones sobre las vistas del fragment
        private void init(View view)
        {

            txtNombre = view.FindViewById<EditText>(Resource.Id.txtNombre);
            txtDescripcion = view.FindViewById<EditText>(Resource.Id.txtDescripcion);

            // The value is loaded when the view is created, but this code never reads it.
            if (HabitacionDatabase.GetDatabase().GetAll().Count() > 0)
                codigo_autonumerico = HabitacionDatabase.GetDatabase().GetAutonumerico();
        }

        // Metodo en el que defino la lista de Ids de los menus que me han sido dados por el Activity principal
        private void InitBottomToolBar(int menuId = 0)
        {
            MainActivity = (DrawerActivityPrincipal)Activity;
            // The menu is inflated with no check for duplicates, unlike on the edit screen.
            if (menuId != 0)
            {
                MainActivity.BottomToolbar.InflateMenu(menuId);
            }
        }

        // Funcion que lanza la insercion de la habitacion en la red,
        // comprobando antes que haya una vivienda seleccionada y conexion
        public void SaveDo()
        {
            // A home must be selected: zero or a negative value shows message 901 and skips the
            // connection check entirely.
            if(clsEnvironment.Home > 0)
            {
                ComunicacionesClase.ComprobarComunicaciones(); // Inicio comprobacion conectividad en la red

                if (ComunicacionesClase.isConexion()) // En caso de que si que tenga, entonces realizo la consulta en el WS
                {
                    // A new task is created for every save, because an AsyncTask can run only
                    // once.
                    RoomEditInsertService update = new RoomEditInsertService(activity, this); //Tarea secretaria control de errores conexiones incompletas
   
                    try
                    {
                        update.ExecuteOnExecutor(Android.OS.AsyncTask.ThreadPoolExecutor);
                    }
                    catch
                    {
                        update.Execute();
                    }
                }
                else // En caso de que no tenga conexion a internete lanzo el Toast de error
                {
                    Toast.MakeText(activity, clsErrorCode.getErrorMessage(755), ToastLength.Long).Show();
                    return;
                }
            }
            else
            {
                Toast.MakeText(activity, clsErrorCode.getMessage(clsErrorCode.HOME_NOT_VALID), ToastLength.Long).Show();
            }
            
        }
        // Finalizacion de todo lo utilizado en este Fragment
        public void Dispose()
        {
            try
            {
                try
                {
                    // Adaptador is never assigned in this class, so this call throws and the try
                    // block skips disposing the text fields.
                    adaptador.Dispose();
                    txtNombre.Dispose();
                    txtDescripcion.Dispose();
                }
                catch
                {

                }
                try
                {
                    txtNombre = null;
                    adaptador = null;

                    txtDescripcion = null;
                }
                catch
                {

                }

                GC.Collect();
                Java.Lang.Runtime.GetRuntime().Gc();
            }
            catch
            {

            }
        }

    }
}
