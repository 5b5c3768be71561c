/*
 * Hosts the home's service pages in a ViewPager with an icon-only TabLayout, and records a
 * User_Connected entry on a background task. OnCreateView inflates the layout and calls
 * InicializarTabs, which reads the home from the fragment's "home" argument as JSON before
 * building the adapter. The Activity title can then use home.Name.
 */
using Android.App;
using Android.OS;
using Android.Views;
using AndroidX.ViewPager.Widget;
using Bralalia.Linkers.Home;
using Bralalia.Services.Home.Utils;
using CyviZa.User_Connected;
using Core.Environment;
using Google.Android.Material.Tabs;
using Modelo.Habitaciones;
using Modelo.Viviendas;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Bralalia.Services.Home
{
    [Activity(Label = "@string/title_fragment_services")]
    public class ServicesFragmentPrincipalHome : AndroidX.Fragment.App.Fragment
    {
        /// <summary>
        /// Filled from the "home" argument in InicializarTabs; no constructor here sets it.
        /// </summary>
        public ViviendaTable home;



        /// <summary>
        /// On failure, such as a missing "home" argument, the catch falls back to the base
        /// implementation's view.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater
            , ViewGroup container
            , Bundle savedInstanceState)
        {
            try
            {
                // Use this to return your custom view for this Fragment
                View view = inflater.Inflate(Resource.Layout
                                                    .S17_Services_Home
                                                    , container
                                                    , false);



                // Must run before the title is set, because it assigns home.
                InicializarTabs(view);


                this.Activity.Title = this.home.Name;

                return view;
            }
            catch { return base.OnCreateView(inflater, container, savedInstanceState); }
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

        /// <summary>
        /// Passes the environment Id, Pin and Home along with the local time as text in the current
        /// culture's format. Runs on a background task and returns false on any exception.
        /// </summary>
        private bool setUserConnected()
        {
            try
            {

                new User_Connected().setDo( clsEnvironment.Id,
                    clsEnvironment.Pin,
                    clsEnvironment.Home,
                    DateTime.Now.ToString() );

                return true;
            }
            catch { return false; }
        }

        public void InicializarTabs(View view)
        {
            HabitacionDatabase db = HabitacionDatabase.GetDatabase();
            db.GetAll().ToList();

            home = JsonConvert.DeserializeObject<ViviendaTable>(
                    Arguments.GetString("home"));

            ViewPager viewPager = view.FindViewById<ViewPager>(
                                                Resource.Id
                                                        .Main_ViewPager);

            // Adapter para los fragmentos
            try
            {
                // The ChildFragmentManager makes the page fragments children of this fragment.
                viewPager.Adapter =
                    new ServicesTabsPagerAdapterHome(
                        this.ChildFragmentManager
                        , home);
            }
            catch { };

            try
            {
                TabLayout tab = view.FindViewById<TabLayout>(Resource.Id.Main_TabLayout);
                tab.TabMode = TabLayout.ModeScrollable;
                // SetupWithViewPager creates one tab per adapter page, so icons and titles can
                // only be set afterwards.
                tab.SetupWithViewPager(viewPager);
                this.getIconService(tab);
                this.clearTitles(tab);
            }
            catch { }

            new System.Threading.Tasks.Task(() => { setUserConnected(); }).Start();
        }

        /// <summary>
        /// Assigns icons by position and expects no more icons than tabs. Past the last tab,
        /// GetTabAt returns null, and the resulting exception ends the caller's try before
        /// clearTitles runs.
        /// </summary>
        public void getIconService(TabLayout Tab)
        {
            int[] icons = LinkerTabsPageAdapterHome.getIcons(this, home);

            int i = 0;
            foreach (int icon in icons)
            {
                Tab.GetTabAt(i).SetIcon(icon);
                i++;
            }
        }

        /// <summary>
        /// Blanks each tab's text so only the icons show.
        /// </summary>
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
