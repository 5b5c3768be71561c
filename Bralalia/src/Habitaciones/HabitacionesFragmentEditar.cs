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

using Android.Views.Animations;
using Newtonsoft.Json;

using AlertDialog = Android.App.AlertDialog;
using Activity = Android.App.Activity;
using System.Collections.Generic;


namespace Bralalia.Habitaciones
{
    /// <summary>
    /// Edit screen for one room. Init reads the room from the "habitacion" JSON argument, so that
    /// argument must be set before the view is created.
    /// </summary>
    public class HabitacionesFragmentEditar : AndroidX.Fragment.App.Fragment, IToolBarListener
    {
        public EditText txtNombre;
        public EditText txtDescripcion;
        public Switch switchAlarma;

        RoomEditUpdateService Update;
        RoomEditDeleteService Delete;

        public HabitacionTable habitacion;
        public HabitacionesAdaptadorRecycler adapter;

        Activity activity;
        public int Id_Home = 0;
        // Herramienta que al cargar el Bottom Toolbar, permite obtener el evento o iniciar operaciones del mismo en el Acticity principal
        public DrawerActivityPrincipal MainActivity;

        // Lista en la que vomos a indicarle al Activity principal los id de los MenuBottomsToolbar
        public List<int> IdMenuItemList = new List<int>();

        public HabitacionesFragmentEditar()
        {
            // With this constructor adapter is null and Id_Home is 0. A successful update or
            // delete then throws when it refreshes the list.
            adapter = null;
        }

        public HabitacionesFragmentEditar(HabitacionesAdaptadorRecycler adapter, int Id_Home)
        {
            this.adapter = adapter;
            this.Id_Home = Id_Home;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                base.OnCreateView(inflater, container, savedInstanceState);

                View view = inflater.Inflate(Resource.Layout.layout_room_editar, container, false);
                HasOptionsMenu = true;
                // Init must run before the title is set, because it is init that deserializes
                // habitacion.
                init(view);
                this.Activity.Title = habitacion.Name;
                // Adds the bottom-bar items only when this screen's items are not already there,
                // so the menu is not inflated twice.
                InitBottomToolBar(Resource.Menu.toolbar_menu_room); // Llamo al metodo de iniciar el Bottoms Toolbar

                return view;
            }
            catch
            {
                return null;
            }
        }

        // Override Method heredado de la clase AndroidX.Fragment.App.Fragment que nos servira para Iniciarnos la referencia de nuestro Activity
        public override void OnAttach(Android.Content.Context activity)
        {
            base.OnAttach(activity);
            this.activity = (Activity)activity;
        }

        //Override Method heredado de la clase AndroidX.Fragment.App.Fragment que nos servira para Deshacernos de todo lo que hace referencia a nuestro Fragment
        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                // Items are removed only when they are present, so removing them never targets
                // items that are gone.
                if (CheckNenuItemsNoNull() == true)
                {
                    RemoveItemsBottomToolbar(); // Vuelvo a llamar al metodo de Removerme los Item
                    MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.grupo_room_edit); // Removerme todos los MenuItems reacionados con este Fragment
                }
                this.Dispose();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Any exception from save or delete is swallowed here, so the user gets no message for a
        /// failure at this point.
        /// </summary>
        public void ToolbarBottom_MenuItemClick(object seder, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e)
        {
            switch (e.Item.ItemId)
            {
             case Resource.Id.bottom_menu_device_delete_room:
                    try
                    {
                        DeleteRoom();
                    }
                    catch
                    {

                    }
                 break;
             case Resource.Id.bottom_menu_save_room_edit:
                    try
                    {
                        SaveRoom();
                    }
                    catch
                    {

                    }
                 break;
            }
            return;
        }

        // Funcion que guarda los cambios de la habitacion en la red
        private void SaveRoom()
        {
            // Drops any earlier task reference. A new AsyncTask is created every time, because an
            // AsyncTask can run only once.
            if (Update != null)
            {
                Update = null;
            }

            ComunicacionesClase.ComprobarComunicaciones(); // Inicio comprobacion conectividad en la red

            if (ComunicacionesClase.isConexion()) // En caso de que si que tenga, entonces realizo la consulta en el WS
            {
                Update = new RoomEditUpdateService(activity, this); //Tarea secretaria control de errores conexiones incompletas

                try
                {
                    // Runs on the thread pool so this task does not queue behind other tasks on
                    // the default serial executor. Plain Execute is the fallback if that call
                    // throws.
                    Update.ExecuteOnExecutor(Android.OS.AsyncTask.ThreadPoolExecutor);
                }
                catch
                {
                    Update.Execute();
                }
            }
            else // En caso de que no tenga conexion a internete lanzo le mensaje de Toast
            {
                Toast.MakeText(Activity, clsErrorCode.getErrorMessage(755), ToastLength.Long).Show();
            }
        }

        // Funcion para eliminar una habitacion
        private void DeleteRoom()
        {
            // Uso el "Context" que heredo de Android.Fragments, y en el pregunto
            // al usuario si quiere eliminar la habitacion, si es que quiere la elimino.
            // Si dice que no, vuelvo sobre mis pasos mostrando un Toast
            AlertDialog.Builder builder = new AlertDialog.Builder(Activity);

            builder.SetTitle("Bralalia:");
            builder.SetMessage(GetString(Resource.String.do_you_delete_room));
            builder.SetCancelable(true);
            builder.SetPositiveButton(GetString(Resource.String.delete), delegate {
                DeleteDo();
            });
            builder.SetNegativeButton(GetString(Resource.String.cancel), delegate { this.CancelOp(); });
            builder.Create().Show();
        }

        // Funcion que lanza la eliminacion de la habitacion en la red,
        // comprobando antes la conexion
        private void DeleteDo()
        {
            // A new task is created for every delete, because an AsyncTask can run only once.
            if (Delete != null)
            {
                Delete = null;
            }

            ComunicacionesClase.ComprobarComunicaciones(); // Inicio comprobacion conectividad en la red

            if (ComunicacionesClase.isConexion()) // En caso de que si que tenga, entonces realizo la consulta en el WS
            {
                Delete = new RoomEditDeleteService(activity, this); //Tarea secretaria control de errores conexiones incompletas

                try
                {
                    Delete.ExecuteOnExecutor(Android.OS.AsyncTask.ThreadPoolExecutor);
                }
                catch
                {
                    Delete.Execute();
                }
            }
            else // En caso de que no tenga conexion a internete lanzo le mensaje de Toast
            {
                Toast.MakeText(Activity, clsErrorCode.getErrorMessage(755), ToastLength.Long).Show();
            }
        }

        // Metodo que en caso de dar le un usuario a la opcion de Cancelar en el AlertDialog lo llama
        private bool CancelOp()
        {
            try
            {
                Toast.MakeText(this.Activity, clsErrorCode.getErrorMessage(759), ToastLength.Long).Show();
                return true;
            }
            catch
            {
                return false;
            }
        }

        // Inicializaciones de datos o relaciones sobre las vistas del fragment
        private void init(View view)
        {

            // The argument is required. A missing "habitacion" string throws, and OnCreateView
            // then returns no view.
            habitacion = JsonConvert.DeserializeObject<HabitacionTable>(Arguments.GetString("habitacion"));

            // These ids are the items this screen owns in the shared bottom bar. The check and
            // remove methods below rely on this list.
            IdMenuItemList.Add(Resource.Id.bottom_menu_device_delete_room);
            IdMenuItemList.Add(Resource.Id.bottom_menu_save_room_edit);

            txtNombre = view.FindViewById<EditText>(Resource.Id.txtNombre);
            txtDescripcion = view.FindViewById<EditText>(Resource.Id.txtDescripcion);
            switchAlarma = view.FindViewById<Switch>(Resource.Id.switchAlarm);

            txtNombre.Text = habitacion.Name;
            txtDescripcion.Text = habitacion.Description;
            switchAlarma.Checked = habitacion.Alarm;
        }

        // Metodo en el que defino la lista de Ids de los menus que me han sido dados por el Activity principal
        private void InitBottomToolBar(int menuId = 0)
        {
            MainActivity = (DrawerActivityPrincipal)Activity;
            // The default of 0 means no menu is inflated.
            if (menuId != 0 && CheckMenuItemsNull() == true)
            {
                MainActivity.BottomToolbar.InflateMenu(menuId);
            }
        }

        // Metodo que me remueve todos los items que me ha dado el Activity principal
        private void RemoveItemsBottomToolbar()
        {
            foreach (int id in IdMenuItemList)
            {
                MainActivity.BottomToolbar.Menu.RemoveItem(id);
            }
        }

        // Comprobacion de no nulidad de los Items
        private bool CheckNenuItemsNoNull()
        {
            bool value = true;
            foreach (int id in IdMenuItemList)
            {
                // Only the first id is looked up on every pass, so the result depends on
                // IdMenuItemList[0] alone.
                if (MainActivity.BottomToolbar.Menu.FindItem(IdMenuItemList[0]) == null)
                {
                    value = false;
                }
            }
            return value;
        }

        // Compruebo que son nulos los Items
        private bool CheckMenuItemsNull()
        {
            bool value = true;
            foreach (int id in IdMenuItemList)
            {
                // Only the first id is looked up, the same as in CheckNenuItemsNoNull.
                if (MainActivity.BottomToolbar.Menu.FindItem(IdMenuItemList[0]) != null)
                {
                    value = false;
                }
            }
            return value;
        }

        // Finalizacion de todo lo utilizado en este Fragment
        public void Dispose()
        {
            try
            {
                try
                {
                    // The two try blocks are separate, so a failed Dispose still lets the fields
                    // be set to null.
                    txtNombre.Dispose();
                    txtDescripcion.Dispose();
                    switchAlarma.Dispose();
                }
                catch
                {

                }
                try
                {
                    Update = null;
                    Delete = null;

                    txtNombre = null;
                    txtDescripcion = null;
                    switchAlarma = null;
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
