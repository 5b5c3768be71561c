/*
 * Shows a name field for a new home. On save it starts HomeEditInsertService with the activity,
 * the fragment and an integer read from the "vinculation" argument. OnCreateView binds the field,
 * sets the title, inflates the bottom toolbar menu and reads that argument. The toolbar's save
 * item then calls SaveDo, which checks connectivity before starting the service. OnDestroy removes
 * the menu group and releases the field.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using Bralalia.Comunicaciones;
using Core.Errors;

using Bralalia.Principal;
using Bralalia.Viviendas.Utils;

namespace Bralalia.Viviendas
{
    public class ViviendasFragmentInsertar : Fragment, IToolBarListener
    {
        /// <summary>
        /// Set in init and null after Dispose.
        /// </summary>
        public EditText txtHomeName;

        /// <summary>
        /// Stored by the constructor and not read anywhere in this class.
        /// </summary>
        public ViviendasAdaptadorRecycler Adaptador;

        /// <summary>
        /// Taken from the "vinculation" argument, or 0 when the fragment has no arguments, and
        /// passed to the insert service.
        /// </summary>
        public int Vinculation;

        public DrawerActivityPrincipal MainActivity;

        public ViviendasFragmentInsertar()
        {
            this.Adaptador = null;
        }

        public ViviendasFragmentInsertar(ViviendasAdaptadorRecycler adaptador)
        {
            Adaptador = adaptador;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.act_06002, container, false);

            init(view);

            Activity.Title = GetString(Resource.String.act01002);
            InitBottomToolBar(Resource.Menu.MenuToolbarBottomAccountDeviceVinculationAdd);
            // A bundle without the key also yields 0, the default of Bundle.GetInt.
            if(Arguments != null)
            {
                Vinculation = Arguments.GetInt("vinculation");
            }
            else
            {
                Vinculation = 0;
            }
            return view;
        }

        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                // Removes this fragment's menu group from the shared bottom toolbar before the
                // field is released.
                MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.menuGroupViviendaInsertar);
                Dispose();
            }
            catch
            {
            }
        }

        public void ToolbarBottom_MenuItemClick(object sender, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e)
        {
            if (e.Item.ItemId == Resource.Id.actSaveMenuItem)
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
        /// <summary>
        /// Inicializa los componentes.
        /// </summary>
        /// <param name="view">Vista para buscar por el ID</param>
        private void init(View view)
        {
            txtHomeName = view.FindViewById<EditText>(Resource.Id.txtInsertNombreCasa);
        }

        /// <summary>
        /// Unlike the edit fragment, this inflates without first checking whether the items are
        /// already present.
        /// </summary>
        private void InitBottomToolBar(int menuId = 0)
        {
            MainActivity = (DrawerActivityPrincipal)Activity;
            if (menuId != 0)
            {
                MainActivity.BottomToolbar.InflateMenu(menuId);
            }
        }

        /// <summary>
        /// Vincula a la vivienda, primero comprueba las comunicaciones
        /// para poder hacerlo
        /// </summary>
        public void SaveDo()
        {
            try
            {
                //Comprobamos las comunicaciones
                ComunicacionesClase.ComprobarComunicaciones();
                //Si hay conexion
                if (ComunicacionesClase.isConexion())
                {
                    HomeEditInsertService hi = new HomeEditInsertService(Activity, this, this.Vinculation);
                    try
                    {
                        // If the thread-pool call throws, the task is started again with Execute.
                        hi.ExecuteOnExecutor(Android.OS.AsyncTask.ThreadPoolExecutor);
                    }
                    catch
                    {
                        hi.Execute();
                    }
                }
                else
                {
                    Toast.MakeText(Activity, clsErrorCode.getErrorMessage(755), ToastLength.Long).Show();
                }
            }
            catch
            {
                Toast.MakeText(Activity, clsErrorCode.getErrorMessage(751), ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Comprueba que el nombre introducido es correcto y valido
        /// </summary>
        public bool isValid(string Name)
        {
            try
            {
                if (Name.Trim().Length == 0)
                {
                    return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
	    /// Libera recursos.
	    /// </summary>
	    public void Dispose()
        {
            try
            {
                // Disposing the EditText releases its Java peer. The
                // field is then set to null so later callbacks fail inside their try blocks.
                try
                {
                    txtHomeName.Dispose();
                }
                catch
                {
                }
                try
                {
                    txtHomeName = null;
                }
                catch
                {
                }
                GC.Collect();
            }
            catch
            {
            }
        }
    }
}
