/*
 * Delegate type for handlers of action bar drawer events that carry ActionBarDrawerEventArgs.
 */
using AndroidX.AppCompat.App;

namespace Bralalia.Principal.Utils
{
    public delegate void ActionBarDrawerChangedEventHandler(object s, ActionBarDrawerEventArgs e);
}
