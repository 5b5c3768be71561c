using System;
using Android.OS;
using Android.Views;
using AndroidX.ViewPager.Widget;
using Bralalia.Linkers.Room;
using Bralalia.Services.Room.Utils;
using Google.Android.Material.Tabs;
using Modelo.Habitaciones;
using Newtonsoft.Json;

namespace Bralalia.Services.Room
{
    /// <summary>
    /// Root fragment for a room, passed as JSON under "habitacion": a scrollable tab strip over a
    /// view pager with the room's services, with icon-only tabs.
    /// </summary>
    public class ServicesFragmentPrincipalRoom : AndroidX.Fragment.App.Fragment
    {
        public HabitacionTable habitacion;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.S17_Services_Room, container, false);
            InicializarTabs(view);
            Activity.Title = habitacion.Name;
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
            habitacion = JsonConvert.DeserializeObject<HabitacionTable>(Arguments.GetString("habitacion"));

            ViewPager viewPager = view.FindViewById<ViewPager>(Resource.Id.Main_ViewPager);
            viewPager.Adapter = new ServicesTabsPagerAdapterRoom(ChildFragmentManager, habitacion);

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
            int[] icons = LinkerTabsPageAdapterRoom.getIcons(this, habitacion);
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
