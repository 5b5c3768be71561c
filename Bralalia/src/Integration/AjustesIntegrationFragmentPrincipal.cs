using Android.App;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using Bralalia.Principal.Utils;
using AndroidX.ViewPager.Widget;
using System;
using Bralalia.Integration.Utils;
using Google.Android.Material.Tabs;
using Fragment = AndroidX.Fragment.App.Fragment;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;

namespace Bralalia.Integration
{
    [Activity(Label = "@string/title_fragment_integration")]
    public class AjustesIntegrationFragmentPrincipal : Fragment, IToolBarListener
    {
        public DrawerActivityPrincipal MainActivity;
        public ViewPager viewPager;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_integration, container, false);

            InicializarTabs(view);

            // The title is set on every view creation, because the child fragments set their own
            // titles.
            Activity.Title = GetString(Resource.String.title_fragment_integration);

            HasOptionsMenu = true;

            return view;
        }

        /// <summary>
        /// Clears the bottom menu items in group m that were added by this fragment's menu.
        /// </summary>
        public override void OnDestroy()
        {
            //Ejecutar al cambiar de fragmento
            try
            {
                base.OnDestroy();

                // MainActivity is assigned only in OnCreateOptionsMenu; if that never ran, this
                // throws and the catch also skips Dispose.
                MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.m);

                Dispose();                
            }
            catch { }
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            //Se obtiene el DrawerActivityPrincipal
            MainActivity = (DrawerActivityPrincipal)Activity;

            //Si no se ha inflado ya el menú inferior
            if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.readRefresh) == null)
            {
                //Se inicializa el menú con las opciones del menú en cuestión
                InitBottomToolBar(Resource.Menu.ajustesIntegrationBottomMenu);

                //Se pone invisible el menú
                MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.readRefresh).SetVisible(false);
            }
        }

        public void ToolbarBottom_MenuItemClick(object sender, Toolbar.MenuItemClickEventArgs e)
        {
            //Si se ha pulsado la opción de generar código
            if (e.Item.ItemId == Resource.Id.readRefresh)
            {
                //Código a ejecutar cuando se pulse el elemento del menú inferior para generar código
                try
                {
                    AjustesIntegrationTabsPagerAdapter adapter = viewPager.Adapter as AjustesIntegrationTabsPagerAdapter;
                    int item = viewPager.CurrentItem;

                    // Always uses the first tab's fragment and the pager's first child, whichever
                    // page is current.
                    AjustesIntegrationFragmentVCode frag = adapter.GetItem(0) as AjustesIntegrationFragmentVCode;

                    View currentView = viewPager.GetChildAt(0);
                    frag.GenerateCode(this.Activity, currentView);
                }
                catch (Exception ex) { Console.WriteLine(ex.ToString()); }
            }
            else
            {
                // La pantalla de edición de una conexión está en containerIntegration
                (FragmentManager.FindFragmentById(Resource.Id.containerIntegration) as IToolBarListener)?.ToolbarBottom_MenuItemClick(sender, e);
            }
        }

        /// <summary>
        /// Función para inicializar el menú inferior
        /// </summary>
        /// <param name="menuId">Menú a inflar en ese momento</param>
        public void InitBottomToolBar(int menuId = 0)
        {
            //Se comprueba que el menú no está vacío o inicializado a 0
            if (menuId != 0)
            {
                //Se infla el menú pasado por parámetro
                MainActivity.BottomToolbar.InflateMenu(menuId);
            }
        }

        /// <summary>
        /// Función para actualizar la vista. NO USAR
        /// </summary>
        /// <returns></returns>
        public void updateView()
        {
            try
            {
                //Se crea la transacción
                FragmentTransaction ft = FragmentManager.BeginTransaction();

                //Se separa la vista anterior
                ft.Detach(this);

                //Se une el instante actual
                ft.Attach(this);

                //Se comienza la transacción
                ft.Commit();
            }
            catch { }
        }

        public void InicializarTabs(View view)
        {
            viewPager = view.FindViewById<ViewPager>(Resource.Id.ViewPagerIntegration);
            //Se crea el adaptador con el child fragment manager
            viewPager.Adapter = new AjustesIntegrationTabsPagerAdapter(this.ChildFragmentManager, this);

            TabLayout tabLayout = view.FindViewById<TabLayout>(Resource.Id.tabLayout);
            // Inicializar las tabs con el viewpager
            tabLayout.TabMode = TabLayout.ModeScrollable;
            tabLayout.SetupWithViewPager(viewPager);
        }

        public void Dispose()
        {
            //Se inicializa el recolector de basura
            try
            {
                GC.Collect();
            }
            catch { }
        }
    }
}
