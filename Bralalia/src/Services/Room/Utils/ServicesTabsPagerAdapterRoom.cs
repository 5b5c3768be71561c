/*
 * Supplies the pages of a room's service tab pager, taking page count, fragments and titles from
 * LinkerTabsPageAdapterRoom. When the room has pages, the constructor also fills the static
 * windows list with the room's windows whose connection is active, in shuffled order.
 * updatePointer cycles the static Pointer through that list, and both statics are shared by every
 * instance.
 */
using System.Collections.Generic;
using Android.App;
using AndroidX.Fragment.App;
using Java.Lang;
using System.Linq;
using Modelo.Ventanas;
using Modelo.Habitaciones;
using Modelo.Schema;
using Modelo.WindowConnection;
using Bralalia.Linkers.Room;

namespace Bralalia.Services.Room.Utils
{
    [Activity(Label = "AdapterTabsPager")]
    public class ServicesTabsPagerAdapterRoom : FragmentPagerAdapter
    {
        int PAGE_COUNT;
        Modelo.Habitaciones.HabitacionTable habitacion;
        /// <summary>
        /// Static, so building a new adapter replaces the list seen by every user of this class.
        /// </summary>
        public static List<VentanaTable> windows = new List<VentanaTable>();
        private List<SchemaTable> SchemaList = new List<SchemaTable>();
        public static int Pointer = 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServicesTabsPagerAdapterRoom"/> class.
        /// </summary>
        /// <param name="fm">Fm.</param>
        public ServicesTabsPagerAdapterRoom(AndroidX.Fragment.App.FragmentManager fm, HabitacionTable habitacion) : base(fm)
        {
            this.habitacion = habitacion;
            this.PAGE_COUNT = LinkerTabsPageAdapterRoom.init(habitacion);
            if (PAGE_COUNT == 0)
            {
                // A room with no pages still gets one page, and the windows list is left
                // unchanged.
                this.PAGE_COUNT = 1;
            }
            else
            {
                SchemaList = SchemaDatabase.GetDatabase().GetAllByHabitacion(habitacion.Id_Room, Core.Environment.clsEnvironment.Home, Core.Environment.clsEnvironment.Id).ToList();

                if (SchemaList != null)
                {
                    if (windows.Count() > 0)
                    {
                        windows.Clear();
                    }

                    foreach (SchemaTable schema in SchemaList)
                    {
                        
                        // Only windows whose connection record is Active are added.
                        if (WindowConnectionDatabase.GetDatabase().Get(schema.Id_Window).Active)
                        {
                            windows.Add(VentanaDatabase.GetDatabase().Get(schema.Id_Window));
                        }
                    }
                    windows = randomList<VentanaTable>(windows);
                }
            }
        }

        public override int Count
        {
            get
            {
                return PAGE_COUNT;
            }
        }

        public override AndroidX.Fragment.App.Fragment GetItem(int position)
        {
            return LinkerTabsPageAdapterRoom.GetItem(position, this.habitacion);
        }

        public override ICharSequence GetPageTitleFormatted(int position)
        {
            return new Java.Lang.String(LinkerTabsPageAdapterRoom.getServiceTitle(position));
        }
        /// <summary>
        /// Advances Pointer and wraps to 0 past the last window: with three windows it goes 0, 1,
        /// 2, 0. With an empty list the bound is -1, so Pointer stays at 0.
        /// </summary>
        public static void updatePointer()
        {
            Pointer++;
            if (Pointer > windows.Count()-1)
            {
                Pointer = 0;
            }
        }

        /// <summary>
        /// Moves a randomly chosen element into the result until none are left; for [A, B, C],
        /// picks 1, 0, 0 give [B, A, C]. The input list ends up empty because vals is that same
        /// list.
        /// </summary>
        public List<T> randomList<T>(List<T> input)
        {
            List<T> vals = input;
            List<T> result = new List<T>();
            System.Random r = new System.Random();

            while (vals.Count > 0)
            {
                int ind = r.Next(0, vals.Count);
                result.Add(vals[ind]);
                vals.RemoveAt(ind);
            }
            return result;
        }
    }
}
