/*
 * Supplies the home's service pages to a ViewPager through FragmentPagerAdapter, taking the page
 * count, fragments and titles from LinkerTabsPageAdapterHome. The constructor also fills static
 * lists of the home's rooms and of the windows whose connection is active, in shuffled order, and
 * updatePointer steps Pointer through that window list. Because rooms, windows and Pointer are
 * static, building a new adapter replaces the lists seen by every other user of this class.
 */
using Android.OS;
using AndroidX.Fragment.App;
using Java.Lang;
using System.Collections.Generic;
using Modelo.Habitaciones;
using Modelo.Viviendas;
using Modelo.Ventanas;
using Modelo.Schema;
using Modelo.WindowConnection;
using System.Linq;
using Bralalia.Linkers;
using Bralalia.Linkers.Home;

namespace Bralalia.Services.Home.Utils
{
    [Android.App.Activity(Label = "AdapterTabsPager")]
    public class ServicesTabsPagerAdapterHome : FragmentPagerAdapter
    {
        private int PAGE_COUNT;
        ViviendaTable home;

        public static System.Collections.Generic.List<HabitacionTable> rooms;
        public static List<VentanaTable> windows = new List<VentanaTable>();
        public static int Pointer = 0;

        public ServicesTabsPagerAdapterHome(FragmentManager fm, ViviendaTable home) : base(fm)
        {
            this.home = home;
            PAGE_COUNT = LinkerTabsPageAdapterHome.init(home);
            // A count of 0 becomes 1 so the pager still has a page; in that case rooms and windows
            // are not reloaded and keep their earlier contents.
            if (PAGE_COUNT == 0)
            {
                PAGE_COUNT = 1;
            }
            else
            {
                rooms = HabitacionDatabase.GetDatabase().GetAllByVivienda(home.Id_Home, Core.Environment.clsEnvironment.Id).ToList();
                getWindows();
            }
            
        }

        public override int Count
        {
            get { return PAGE_COUNT; }
        }

        /// <summary>
        /// Advances Pointer and wraps it to 0 after the last window: with 3 windows it goes 0, 1,
        /// 2, 0. With no windows, Count - 1 is -1, so Pointer returns to 0 every time.
        /// </summary>
        public static void updatePointer()
        {
            Pointer++;
            if (Pointer > windows.Count()-1) Pointer = 0;
        }

        public override Fragment GetItem(int position)
        {
            return LinkerTabsPageAdapterHome.GetItem(position, home);
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            return new Java.Lang.String(LinkerTabsPageAdapterHome.getServiceTitle(position));
        }

        /// <summary>
        /// Rebuilds windows from every schema of every room, keeping a window only when its
        /// WindowConnection entry is Active, then shuffles the result. Returns false on any
        /// exception, leaving windows as far as it had been filled.
        /// </summary>
        public bool getWindows()
        {
            try
            {
                if (windows.Count() > 0)
                {
                    windows.Clear();
                }
                foreach (HabitacionTable h in rooms)
                {
                    foreach (SchemaTable schema in SchemaDatabase.GetDatabase().GetAllByHabitacion(h.Id_Room, home.Id_Home, Core.Environment.clsEnvironment.Id).ToList())
                    {
                        VentanaTable window = VentanaDatabase.GetDatabase().Get(schema.Id_Window);
                        if(WindowConnectionDatabase.GetDatabase().Get(schema.Id_Window).Active)
                            windows.Add(window);
                    }
                }
                windows = randomList(windows);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Moves items from input into a new list in random order: with [A, B, C] and a first draw
        /// of 1, B goes first and C then sits at index 1. inputCopy is the same list object, so
        /// input ends up empty; getWindows keeps the result by assigning it back to windows. A new
        /// Random is created on each call.
        /// </summary>
        public List<T> randomList<T>(List<T> input)
        {
            List<T> inputCopy = input;
            List<T> response = new List<T>();
            System.Random random = new System.Random();
            while (inputCopy.Count > 0)
            {
                int random_int = random.Next(0, inputCopy.Count);
                response.Add(inputCopy[random_int]);
                inputCopy.RemoveAt(random_int);
            }
            return response;
        }
    }
}
