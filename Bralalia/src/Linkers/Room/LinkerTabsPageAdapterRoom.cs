/*
 * Supplies a room's tab pager with its tab count, fragments, titles and icons from a clsService
 * built for the room. init must run first, since GetItem and getServiceTitle use the service it
 * stores; getIcons builds its own service and copies the icon list into an int array.
 */
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;

using Bralalia.Services;
using Modelo.Habitaciones;

namespace Bralalia.Linkers.Room
{
    public static class LinkerTabsPageAdapterRoom
    {
        private static clsService Services { get; set; }
        
        public static int init(HabitacionTable Room)
        {
            Services = new clsService(Room);
            return Services.numTabs();
        }

        public static AndroidX.Fragment.App.Fragment GetItem(int Position, HabitacionTable Room)
        {
            return Services.getFragmentServiceRoom(Position, Room);
        }

        public static string getServiceTitle(int Position)
        {
            return Services.getFragmentServiceTitle(Position);
        }

        public static int[] getIcons(Bralalia.Services.Room.ServicesFragmentPrincipalRoom Fragment, HabitacionTable Room)
        {
            clsService S = new clsService(Room);

            System.Collections.ArrayList arrI = S.getIcons(Fragment.Activity);

            int[] Iconos = new int[arrI.Count];

            int contIcons = 0;
            // Each element is cast to int; a non-int element throws InvalidCastException.
            foreach (int icon in arrI)
            {
                Iconos[contIcons] = icon;
                contIcons++;
            }


            return Iconos;
        }

    }
        
}
