using System;
using Android.OS;
using Android.Views;
using AndroidX.ViewPager.Widget;
using Bralalia.Linkers.Window;
using Bralalia.Services.Window.Utils;
using Google.Android.Material.Tabs;
using Modelo.Ventanas;
using Newtonsoft.Json;

namespace Bralalia.Services
{
    /// <summary>
    /// Root fragment for a window, passed as JSON under "ventana": a scrollable tab strip over a
    /// view pager with one tab per service of the window, with icon-only tabs.
    /// </summary>
    public class ServicesFragmentPrincipal : AndroidX.Fragment.App.Fragment
    {
        public VentanaTable ventana;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.S17_Services_Window, container, false);
            InicializarTabs(view);
            Activity.Title = ventana.Name;
            return view;
        }

        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                this.Dispose();
            }
            catch { }
        }

        public void InicializarTabs(View view)
        {
            ventana = JsonConvert.DeserializeObject<VentanaTable>(Arguments.GetString("ventana"));

            ViewPager viewPager = view.FindViewById<ViewPager>(Resource.Id.Main_ViewPager);
            viewPager.Adapter = new ServicesTabsPagerAdapter(ChildFragmentManager, ventana, Activity);

            try
            {
                TabLayout tab = view.FindViewById<TabLayout>(Resource.Id.Main_TabLayout);
                tab.TabMode = TabLayout.ModeScrollable;
                tab.SetupWithViewPager(viewPager);
                getIconService(tab);
                // Titles are blanked after the icons are set, so tabs show icons only.
                clearTitles(tab);
            }
            catch { }
        }

        public void getIconService(TabLayout Tab)
        {
            int[] icons = LinkerTabsPageAdapterWindow.getIcons(this, ventana);
            for (int i = 0; i < icons.Length && i < Tab.TabCount; i++)
            {
                Tab.GetTabAt(i).SetIcon(icons[i]);
            }
        }

        public void clearTitles(TabLayout Tab)
        {
            for (int i = 0; i < Tab.TabCount; i++)
            {
                Tab.GetTabAt(i).SetText("");
            }
        }

        public void Dispose()
        {
            try
            {
                GC.Collect();
            }
            catch { }
        }
    }
}
