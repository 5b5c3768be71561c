using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Bralalia.Principal.Services;
using Bralalia.Services;
using Bralalia.Ventanas.Utils;
using Core.Environment;
using Modelo.Ventanas;
using Newtonsoft.Json;

namespace Bralalia.Ventanas
{
    /// <summary>
    /// Windows screen of the drawer: card list of the windows of the active home. A click opens the
    /// window's services, a long click its edit screen; the bottom toolbar refreshes the data.
    /// </summary>
    public class VentanasFragmentPrincipal : AndroidX.Fragment.App.Fragment, IToolBarListener
    {
        View rootView;
        RecyclerView recView;
        List<VentanaTable> lista_ventanas;
        VentanasAdaptadorRecycler adaptador;
        public DrawerActivityPrincipal MainActivity;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Activity.Title = GetString(Resource.String.title_windows);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            rootView = inflater.Inflate(Resource.Layout.layout_fragment_recycler_principal, container, false);
            init(rootView);
            InitBottomToolBar(Resource.Menu.toolbar_menu_window_principal);
            return rootView;
        }

        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.grupo_window);
                Dispose();
            }
            catch
            {
            }
        }

        public void ToolbarBottom_MenuItemClick(object sender, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e)
        {
            if (e.Item.ItemId == Resource.Id.bottom_menu_window_update)
            {
                UpdateService updateService = new UpdateService(Activity, this);
                try
                {
                    updateService.ExecuteOnExecutor(AsyncTask.ThreadPoolExecutor);
                }
                catch
                {
                    updateService.Execute();
                }
            }
        }

        /// <summary>
        /// Detaching and reattaching runs OnCreateView again, which reloads the windows from the
        /// database.
        /// </summary>
        public void updateView()
        {
            try
            {
                MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.grupo_window);
                FragmentTransaction fragTransaction = FragmentManager.BeginTransaction();
                fragTransaction.Detach(this);
                fragTransaction.Attach(this);
                fragTransaction.Commit();
            }
            catch
            {
            }
        }

        private void Adaptador_ItemClick(object sender, int e)
        {
            MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.grupo_window);
            VentanaTable ventana = adaptador.GetItem(e);

            ServicesFragmentPrincipal fragment = new ServicesFragmentPrincipal();
            Bundle args = new Bundle();
            args.PutString("ventana", JsonConvert.SerializeObject(ventana));
            fragment.Arguments = args;

            FragmentTransaction ft = Activity.SupportFragmentManager.BeginTransaction();
            ft.Replace(Resource.Id.FragmentContainer, fragment);
            ft.AddToBackStack("Windows");
            ft.Commit();
        }

        private void Adaptador_ItemLongClick(object sender, int e)
        {
            MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.grupo_window);
            VentanaTable ventana = adaptador.GetItem(e);

            VentanasFragmentEditarPrincipal fragment = new VentanasFragmentEditarPrincipal(adaptador);
            Bundle args = new Bundle();
            args.PutString("ventana", JsonConvert.SerializeObject(ventana));
            fragment.Arguments = args;

            FragmentTransaction ft = Activity.SupportFragmentManager.BeginTransaction();
            ft.Replace(Resource.Id.FragmentContainer, fragment);
            ft.AddToBackStack("Windows");
            ft.Commit();
        }

        private void init(View view)
        {
            MainActivity = (DrawerActivityPrincipal)Activity;

            lista_ventanas = VentanaDatabase.GetDatabase().GetAllByHome(clsEnvironment.Home).ToList();
            bool hayVentanas = lista_ventanas.Count > 0;

            // Without windows a single row with the message is shown, and it cannot be opened.
            if (!hayVentanas)
            {
                VentanaTable ventana = new VentanaTable();
                ventana.Name = GetString(Resource.String.SinVentanaSensor);
                lista_ventanas.Add(ventana);
            }

            recView = view.FindViewById<RecyclerView>(Resource.Id.recView);
            adaptador = new VentanasAdaptadorRecycler(lista_ventanas, Activity);
            if (hayVentanas)
            {
                adaptador.ItemClick += Adaptador_ItemClick;
                adaptador.ItemLongClick += Adaptador_ItemLongClick;
            }
            recView.SetAdapter(adaptador);
            recView.SetLayoutManager(new LinearLayoutManager(Activity, LinearLayoutManager.Vertical, false));
            recView.SetItemAnimator(new DefaultItemAnimator());
        }

        private void InitBottomToolBar(int menuId)
        {
            if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.bottom_menu_window_update) == null)
            {
                MainActivity.BottomToolbar.InflateMenu(menuId);
            }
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
