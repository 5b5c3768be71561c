/*
 * Supplies the tab pages for one window. The number of pages, each page fragment and each tab
 * title all come from LinkerTabsPageAdapterWindow, keyed by the window given at construction.
 */
using System;
using Android.App;
using AndroidX.Fragment.App;
using Fragment = AndroidX.Fragment.App.Fragment;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;
using Bralalia.Linkers.Window;
using Modelo.Ventanas;

namespace Bralalia.Services.Window.Utils
{
    [Activity(Label = "AdapterTabsPager")]
    public class ServicesTabsPagerAdapter : FragmentPagerAdapter
    {
        private int PAGE_COUNT;
        private VentanaTable ventana;
        public Activity MainActivity;

        public ServicesTabsPagerAdapter(FragmentManager fm, VentanaTable ventana, Activity activity) : base(fm)
        {
            this.ventana = ventana;
            // The page count is computed once here. Count keeps returning this value even if the
            // window's services change later.
            this.PAGE_COUNT = LinkerTabsPageAdapterWindow.init(ventana);
            this.MainActivity = activity;
        }

        public override int Count => PAGE_COUNT;

        /// <summary>
        /// Builds the fragment for a tab position by delegating to the linker with the stored
        /// window. The position ranges from 0 to PAGE_COUNT minus 1.
        /// </summary>
        public override Fragment GetItem(int position)
        {
            return LinkerTabsPageAdapterWindow.GetItem(position, ventana);
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            return new Java.Lang.String(LinkerTabsPageAdapterWindow.getServiceTitle(position));
        }
    }
}
