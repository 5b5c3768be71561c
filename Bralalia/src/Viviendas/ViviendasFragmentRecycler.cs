/*
 * Shows the homes from the local home table in a RecyclerView. The bottom toolbar offers create
 * and refresh, while taps and long presses on rows open or edit a home. When the table is empty,
 * one placeholder row is shown without click handlers; otherwise sensor state is refreshed for
 * every home on a background task. Every navigation away first removes this fragment's menu group
 * from the shared toolbar. updateView detaches and reattaches the fragment, which rebuilds the
 * view through OnCreateView and inflates the menu again.
 */
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Bralalia.Comunicaciones;
using Bralalia.Principal;
using Bralalia.Principal.Services;
using Bralalia.Services.Home;
using Bralalia.Viviendas.Utils;
using Core.Environment;
using Core.Services;
using Modelo.Associates;
using Modelo.Control_Configuration;
using Modelo.Viviendas;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Android.Views.View;

namespace Bralalia.Viviendas
{
    public class ViviendasFragmentRecycler : Fragment, IToolBarListener
    {
        View rootView;
        RecyclerView recView;
        /// <summary>
        /// Read both by init and by the background updateSensor task. Holds only a placeholder
        /// entry when the table is empty, and in that case no task is started.
        /// </summary>
        List<ViviendaTable> lista_viviendas;
        ViviendasAdaptadorRecycler adaptador;

        DrawerActivityPrincipal MainActivity;

        public override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                // Create your fragment here
                Activity.Title = GetString(Resource.String.act01005);
            }
            catch
            {
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                // Use this to return your custom view for this Fragment:
                rootView = inflater.Inflate(Resource.Layout.act_00007Recycler, container, false);
                HasOptionsMenu = true;
                init(rootView);
                InitBottomToolBar(Resource.Menu.MenuToolbarBottomViviendaPrincipal);
                return rootView;
            }
            catch
            {
                // On failure the base implementation's view is returned instead of the inflated
                // layout.
                return base.OnCreateView(inflater, container, savedInstanceState);
            }
        }

        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                // The same group is removed by updateView and by the navigation handlers; removing
                // a group that is already gone does nothing.
                MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.menuGroupViviendaPrincipalNoAdmin);
                Dispose();
            }
            catch
            {
            }
        }

        public void ToolbarBottom_MenuItemClick(object sender, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e)
        {
            switch (e.Item.ItemId)
            {
                case Resource.Id.actCrearCasSin:
                    try
                    {
                        createDo();
                    }
                    catch
                    {
                    }
                    break;

                case Resource.Id.actActualizarView:
                    // The update service receives this fragment. If the thread-pool call throws,
                    // the service is started again with Execute.
                    UpdateService updateService = new UpdateService(Activity, this);
                    try
                    {
                        updateService.ExecuteOnExecutor(AsyncTask.ThreadPoolExecutor);
                    }
                    catch
                    {
                        updateService.Execute();
                    }
                    break;
            }
        }

        /// <summary>
        /// Detaching and then attaching in one transaction tears the view down and recreates it, so
        /// OnCreateView runs init again and reloads the list. The group is removed first because
        /// InitBottomToolBar inflates unconditionally and would otherwise add the items a second
        /// time.
        /// </summary>
        public void updateView()
        {
            try
            {
                MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.menuGroupViviendaPrincipalNoAdmin);
                FragmentTransaction fragTransaction = FragmentManager.BeginTransaction();
                fragTransaction.Detach(this);
                fragTransaction.Attach(this);
                fragTransaction.Commit();
            }
            catch
            {
            }
        }

        /// <summary>
        /// The int is the row position reported by the adapter's event.
        /// </summary>
        private void ViviendasListview_ItemLongClick(object sender, int e)
        {
            MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.menuGroupViviendaPrincipalNoAdmin);
            ViviendaTable vivienda = adaptador.GetItem(e);
            // Created without an adapter, unlike the editor opened from the ListView screen; the
            // home goes in the "vivienda" argument.
            ViviendasFragmentEditar fragmen = new ViviendasFragmentEditar();
            FragmentTransaction fta = FragmentManager.BeginTransaction();
            Bundle bundle = new Bundle();
            bundle.PutString("vivienda", JsonConvert.SerializeObject(vivienda));
            fragmen.Arguments = bundle;
            fragmen.SetTargetFragment(this, this.Id);
            fta.Replace(Resource.Id.FragmentContainer, fragmen);
            // Added to the "Homes" back stack, so Back returns to this list.
            fta.AddToBackStack("Homes");
            fta.Commit();
        }

        private void ViviendasListview_ItemClick(object sender, int e)
        {
            ViviendaTable vivienda = adaptador.GetItem(e);
            // The toolbar group is removed only in this branch, so the menu stays in place when
            // the toast is shown instead.
            if (vivienda.Id_Home == clsEnvironment.Home)
            {
                MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.menuGroupViviendaPrincipalNoAdmin);
                ServicesFragmentPrincipalHome frag = new ServicesFragmentPrincipalHome();
                Bundle bundle = new Bundle();
                bundle.PutString("home", JsonConvert.SerializeObject(vivienda));
                frag.Arguments = bundle;

                FragmentTransaction fta = Activity.SupportFragmentManager.BeginTransaction();
                fta.Replace(Resource.Id.FragmentContainer, frag);
                fta.AddToBackStack("Homes");
                fta.Commit();
            }
            else
            {
                Toast.MakeText(Activity, GetString(Resource.String.act15005), ToastLength.Long).Show();
                return;
            }
        }

        private void init(View view)
        {
            // Set first because InitBottomToolBar, the navigation handlers and OnDestroy all use
            // it.
            MainActivity = (DrawerActivityPrincipal)Activity;

            bool isRealVividendas = true;
            //Obtenemos todas las viviendas donde esta el usuario
            lista_viviendas = ViviendaDatabase.GetDatabase().GetAll().ToList();

            // Example: an empty table yields one row named by act06017 with ImgHome null.
            // isRealVividendas becomes false, so no click handlers are attached and the row can't
            // open a screen.
            if (lista_viviendas.Count == 0)
            {
                isRealVividendas = false;
                ViviendaTable vivienda = new ViviendaTable();
                vivienda.Name = GetString(Resource.String.act06017);
                vivienda.ImgHome = null;
                lista_viviendas.Add(vivienda);
            }
            else
            {
                //actualizar el estado de los sensores
                Task task = new Task(() => {
                    updateSensor();
                });
                task.Start();
            }

            recView = rootView.FindViewById<RecyclerView>(Resource.Id.recView);
            adaptador = new ViviendasAdaptadorRecycler(lista_viviendas, Activity);
            // ONCLICK
            if (isRealVividendas)
            {
                adaptador.ItemClick += ViviendasListview_ItemClick;
                adaptador.ItemLongClick += ViviendasListview_ItemLongClick;
            }

            recView.SetAdapter(adaptador);
            recView.SetLayoutManager(new LinearLayoutManager(Activity));
            recView.SetItemAnimator(new DefaultItemAnimator());
        }

        public void InitBottomToolBar(int menuId)
        {
            // Inflates unconditionally, so callers that rebuild the view must remove the group
            // beforehand to avoid duplicate items.
            MainActivity.BottomToolbar.InflateMenu(menuId);
        }

        private void createDo()
        {
            MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.menuGroupViviendaPrincipalNoAdmin);

            // The recycler adapter is handed to the insert screen's constructor.
            ViviendasFragmentInsertar fragmen = new ViviendasFragmentInsertar(adaptador);
            FragmentTransaction fta = this.Activity.SupportFragmentManager.BeginTransaction();
            fragmen.SetTargetFragment(this, this.Id);
            fta.Replace(Resource.Id.FragmentContainer, fragmen);
            fta.AddToBackStack("Homes");
            fta.Commit();
        }

        /// <summary>
        /// Updates each home in turn with a single UpdateSensorHome, which the using block disposes
        /// even when an update throws. Returns false at the first exception, leaving the remaining
        /// homes untouched.
        /// </summary>
        public bool updateSensor()
        {
            try
            {
                using (UpdateSensorHome up = new UpdateSensorHome())
                {
                    foreach (var item in lista_viviendas)
                    {
                        up.update(item.Id_Home);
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
        /// Libera recursos.
        /// </summary>
        public void Dispose()
        {
            try
            {
                GC.Collect();
            }
            catch
            {
            }
        }
    }
}
