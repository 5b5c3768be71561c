/*
 * Bridges the home's tab pager to clsService. init creates the service object for a home and
 * returns the tab count. GetItem and getServiceTitle then use that stored object for the fragment
 * and title at each position.
 */
using System.Collections;
using AndroidX.Fragment.App;
using Bralalia.Services;
using Bralalia.Services.Home;
using Modelo.Viviendas;

namespace Bralalia.Linkers.Home
{
    public static class LinkerTabsPageAdapterHome
    {
        #region VARIABLESGLOBALES
        /// <summary>
        /// Set only by init. GetItem and getServiceTitle use it, so init must run first for the
        /// same home.
        /// </summary>
        static clsService Services;
        #endregion

        #region TABS FUNCTIONS
        public static int init(ViviendaTable Home)
        {
            Services = new clsService(Home);

            return Services.numTabs();
        }

        public static Fragment GetItem(int Position, ViviendaTable Home)
        {
            return Services.getFragmentServiceHome(Position, Home);
        }

        public static string getServiceTitle(int Position)
        {
            return Services.getFragmentServiceTitle(Position);
        }

        /// <summary>
        /// Creates its own clsService rather than using the one from init, so it works without a
        /// prior init.
        /// </summary>
        public static int[] getIcons(ServicesFragmentPrincipalHome Fragment, ViviendaTable Home)
        {
            clsService service = new clsService(Home);
            ArrayList Icons = service.getIcons(Fragment.Activity);

            int[] result = new int[Icons.Count];
            int cont = 0;
            // Each ArrayList element is unboxed as an int, so a non-int element would throw
            // InvalidCastException.
            foreach (int o in Icons)
            {
                result[cont] = o;
                cont++;
            }

            return result;
        }
        #endregion
    }
}
