/*
 * Lists the account's connections and opens the edit screen for the one tapped. Init checks
 * connectivity, fetches the list through LinkerGetConnection on a worker thread and binds the
 * result to the recycler; a null list is replaced by a single placeholder entry. A tap replaces
 * containerIntegration in the parent fragment's manager with AjustesConnectionsFragmentEdit and
 * records that on the back stack, which ConnectionDeleteService later pops. The options-menu
 * callback hides the readRefresh item, and OnDestroy removes group m from the bottom toolbar.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Bralalia.Comunicaciones;
using Bralalia.Integration.Utils;
using Bralalia.Linkers.OAuth2;
using Bralalia.Principal.Utils;
using CyviZa.OAuth2.Get_Connections;
using Core.Errors;
using System;
using System.Threading.Tasks;
using Bralalia.Linkers.Devices;
using Fragment = AndroidX.Fragment.App.Fragment;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;

namespace Bralalia.Integration
{
    [Activity(Label = "@string/title_fragment_connections")]
    public class AjustesConnectionsFragmentPrincipal : Fragment
    {
        ConnectionAdaptadorRecycler adaptador;
        private View rootView;
        Connection[] ConnectionData;

        public DrawerActivityPrincipal MainActivity;

        /// <summary>
        /// Init is async void, so the view is returned before the list arrives and Init catches its
        /// own errors; only a failure in inflating the view or setting the title reaches this
        /// catch.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                View view = inflater.Inflate(Resource.Layout.fragment_integration_connection, container, false);

                Activity.Title = Resources.GetString(Resource.String.title_fragment_connections);

                Init(view);

                rootView = view;

                // Needed so that OnCreateOptionsMenu is called, which hides the refresh item.
                HasOptionsMenu = true;

                return view;
            }
            catch { return base.OnCreateView(inflater, container, savedInstanceState); }
        }

        public override void OnDestroy()
        {
            //Ejecutar al cambiar de fragmento
            try
            {
                base.OnDestroy();

                // MainActivity is only set in OnCreateOptionsMenu; if that never ran, this line
                // throws and the catch also skips Dispose.
                MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.m);

                Dispose();                
            }
            catch { }
        }

        /// <summary>
        /// The readRefresh item comes from the integration screen's menu and is hidden here only
        /// when present, since FindItem returns null otherwise.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            //Se obtiene el DrawerActivityPrincipal
            MainActivity = (DrawerActivityPrincipal)Activity;

            if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.readRefresh) != null)
            {
                MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.readRefresh).SetVisible(false);
            }
        }

        /// <summary>
        /// e is the tapped position, which the adapter resolves to the Connection handed to the
        /// edit screen together with the adapter itself.
        /// </summary>
        public void Adaptador_ItemClick(object sender, int e)
        {
            try
            {
                AjustesConnectionsFragmentEdit frag = new AjustesConnectionsFragmentEdit(this.adaptador, adaptador.GetItem(e));
                // Going through the parent fragment's manager puts the edit screen in the same
                // manager that ConnectionDeleteService later pops through
                // Fragment.FragmentManager.
                FragmentTransaction ft = ParentFragment.FragmentManager.BeginTransaction();
                ft.Replace(Resource.Id.containerIntegration, frag);
                // The back stack entry lets Back, or a finished deletion, return to this list.
                ft.AddToBackStack(null);
                ft.Commit();
            }
            catch (Exception ex) { Console.WriteLine(ex.ToString()); }
        }

        public async void Init(View view)
        {
            try
            {
                //Se comprueban las comunicaciones
                ComunicacionesClase.ComprobarComunicaciones();

                //Si hay conexión
                if (ComunicacionesClase.isConexion() == true)
                {
                    // The fetch runs on a worker thread; the results are applied back on the
                    // UI thread.
                    bool fetched = await Task.Run(() => LinkerGetConnection.get_do());
                    // The screen may have been left during the fetch.
                    if (Activity == null) return;
                    // On a failed fetch the linker's own error message is shown and the list stays
                    // empty.
                    if (fetched)
                    {
                        ConnectionData = LinkerGetConnection.Data.Connection_Data;

                        // A null list becomes one placeholder connection named after the app with
                        // the code "no_code", so the recycler always has an item to show.
                        if (ConnectionData == null)
                        {
                            Connection connection = new Connection();
                            connection.Authorization_Code = "no_code";
                            connection.Connection_Name  = GetString(Resource.String.Bralalia_App);
                            ConnectionData = new Connection[] { connection };
                        }

                        RecyclerView LayoutItemsListRecycler = view.FindViewById<RecyclerView>(Resource.Id.recycler1);
                        // HasFixedSize tells the recycler that its own size does not depend on the
                        // adapter content.
                        LayoutItemsListRecycler.HasFixedSize = true;

                        //GET DATA
                        adaptador = new ConnectionAdaptadorRecycler(ConnectionData);
                        // Dispose removes this handler when the fragment is destroyed.
                        adaptador.ItemClick += Adaptador_ItemClick;
                        LayoutItemsListRecycler.SetAdapter(adaptador);

                        LayoutItemsListRecycler.SetLayoutManager(new LinearLayoutManager(Activity, LinearLayoutManager.Vertical, false));
                        LayoutItemsListRecycler.SetItemAnimator(new DefaultItemAnimator());
                    }
                    else
                    {
                        //Se imprime el código de error
                        Toast.MakeText(Activity, LinkerGetConnection.Error_Message, ToastLength.Long).Show();
                    }
                }
                else
                {
                    //Se muestra el mensaje de error de la comunicación
                    Toast.MakeText(this.Activity, clsErrorCode.getErrorMessage(clsErrorCode.CODIGO_ERROR_CONEXION), ToastLength.Long).Show();
                }
            }
            catch (Exception ex)
            {
                // Any failure in the fetch or the binding is logged and reported with the
                // initialization error toast.
                Console.WriteLine(ex.ToString());
                Toast.MakeText(this.Activity, clsErrorCode.getErrorMessage(clsErrorCode.CODIGO_ERROR_INICIALIZANDO_CONEXIONES), ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// If the fetch never bound an adapter, the unsubscribe throws and is swallowed.
        /// </summary>
        public void Dispose()
        {
            //Se quitan las variables de memoria
            try
            {
                adaptador.ItemClick -= Adaptador_ItemClick;
            }
            catch { }


            //Se inicializa el recolector de basura
            try
            {
                GC.Collect();
            }
            catch { }
        }
    }
}
