using Android.App;
using AndroidX.DrawerLayout.Widget;

namespace Bralalia.Principal.Utils
{
    /// <summary>
    /// Hamburger button of the toolbar: opens and closes the navigation drawer.
    /// </summary>
    public class MyActionBarDrawerToggle : AndroidX.Legacy.App.ActionBarDrawerToggle
    {
        public MyActionBarDrawerToggle(Activity host, DrawerLayout drawerLayout, int drawerImageRes, int openedResource, int closedResource)
            : base(host, drawerLayout, drawerImageRes, openedResource, closedResource)
        {
        }
    }
}
