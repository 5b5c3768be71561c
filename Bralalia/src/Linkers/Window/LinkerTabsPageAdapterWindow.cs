/*
 * Builds the window's service tabs: init creates the shared clsService for the window and returns
 * its tab count, and later calls read fragments and titles from it. init must run before
 * initServices, GetItem or getServiceTitle, because those use the Services field it sets.
 */
using Android.Content;
using AndroidX.Fragment.App;
using Bralalia.Services;
using Modelo.Ventanas;
using System;
using System.Collections;


namespace Bralalia.Linkers.Window
{
    public static class LinkerTabsPageAdapterWindow
    {
        private static clsService Services;

        public static int init(VentanaTable Window)
        {
            Services = new clsService(Window);
            return Services.numTabs();
        }

        public static void initServices(VentanaTable Window)
        {
            Services.initService(Window);
        }

        public static Fragment GetItem(int Position, VentanaTable Window)
        {
            return Services.getFragmentService(Position, Window);
        }

        public static String getServiceTitle(int Position)
        {
            return Services.getFragmentServiceTitle(Position);
        }

        /// <summary>
        /// Uses its own clsService rather than the shared one, and copies the ArrayList of icons
        /// into an int array. The foreach casts each element to int, so a non-int entry throws.
        /// </summary>
        public static int[] getIcons(ServicesFragmentPrincipal Fragment, VentanaTable window)
        {
            clsService Service = new clsService(window);
            ArrayList Size = Service.getIcons(Fragment.Activity);
            int[] Result = new int[Size.Count];
            int count = 0;
            foreach (int i in Size)
            {
                Result[count] = i;
                count++;
            }
            return Result;
        }
}
}
