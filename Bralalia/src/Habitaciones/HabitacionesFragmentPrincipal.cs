using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using Bralalia.Habitaciones.Utils;
using Bralalia.Principal.Services;
using Core.Environment;
using Google.Android.Material.Tabs;
using Modelo.Viviendas;

namespace Bralalia.Habitaciones
{
    /// <summary>
    /// Rooms screen of the drawer: one tab per home with its room list, opened on the active home.
    /// The bottom toolbar adds a room to the active home or refreshes the data.
    /// </summary>
    public class HabitacionesFragmentPrincipal : AndroidX.Fragment.App.Fragment, IToolBarListener
    {
        private ViewPager viewPager;
        private List<ViviendaTable> lista_viviendas;
        public DrawerActivityPrincipal MainActivity;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Activity.Title = GetString(Resource.String.title_evaluate_room);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.habitaciones_principal, container, false);
            InicializarTabs(view);
            InitBottomToolBar(Resource.Menu.toolbar_menu_room_principal);
            return view;
        }

        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.grupo_room);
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
                case Resource.Id.bottom_menu_device:
                    try
                    {
                        insertDo();
                    }
                    catch
                    {
                    }
                    break;

                case Resource.Id.bottom_menu_room_update:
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

                default:
                    // The room edit screen opens inside a room list (fragment_container), where the
                    // activity does not look for toolbar listeners; its items are passed on to it.
                    (Activity.SupportFragmentManager.FindFragmentById(Resource.Id.fragment_container) as IToolBarListener)?.ToolbarBottom_MenuItemClick(sender, e);
                    break;
            }
        }

        /// <summary>
        /// Detaching and reattaching runs OnCreateView again, which reloads the homes and rooms
        /// from the database.
        /// </summary>
        public void updateView()
        {
            try
            {
                MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.grupo_room);
                FragmentTransaction fragTransaction = FragmentManager.BeginTransaction();
                fragTransaction.Detach(this);
                fragTransaction.Attach(this);
                fragTransaction.Commit();
            }
            catch
            {
            }
        }

        public void InicializarTabs(View view)
        {
            lista_viviendas = ViviendaDatabase.GetDatabase().GetAll().ToList();

            viewPager = view.FindViewById<ViewPager>(Resource.Id.view_pager_habitaciones);
            viewPager.Adapter = new HabitacionesTabsPagerAdapter(ChildFragmentManager, lista_viviendas);

            TabLayout tabs = view.FindViewById<TabLayout>(Resource.Id.tab_layout_habitaciones);
            tabs.TabMode = TabLayout.ModeScrollable;
            tabs.SetupWithViewPager(viewPager);

            // Abre la pestaña de la vivienda activa
            int activa = lista_viviendas.FindIndex(v => v.Id_Home == clsEnvironment.Home);
            if (activa > 0)
            {
                viewPager.CurrentItem = activa;
            }
        }

        private void InitBottomToolBar(int menuId)
        {
            MainActivity = (DrawerActivityPrincipal)Activity;
            if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.bottom_menu_device) == null)
            {
                MainActivity.BottomToolbar.InflateMenu(menuId);
            }
        }

        /// <summary>
        /// Opens the add-room screen for the active home, in the activity's container so that the
        /// bottom toolbar reaches it; Back returns here.
        /// </summary>
        private void insertDo()
        {
            MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.grupo_room);
            HabitacionesFragmentInsertar fragment = new HabitacionesFragmentInsertar();
            FragmentTransaction ft = Activity.SupportFragmentManager.BeginTransaction();
            ft.Replace(Resource.Id.FragmentContainer, fragment);
            ft.AddToBackStack("Rooms");
            ft.Commit();
        }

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
