/*
 * Event data holding a drawer view, its slide offset and an integer new state, all settable.
 */
using System;
using Android.Views;

namespace Bralalia.Principal.Utils
{
    //Arguments d. Event
    public class ActionBarDrawerEventArgs : EventArgs
    {
        public View DrawerView { get; set; }
        public float SlideOffset { get; set; }
        public int NewState { get; set; }
    }
}
