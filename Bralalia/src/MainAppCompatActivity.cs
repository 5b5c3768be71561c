/*
 * A base activity whose virtual toolbar handler receives the internet and local status with each
 * menu click; the default does nothing.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;

namespace Bralalia
{
    public class MainAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        public virtual void ToolbarBottom_MenuItemClick(object sender, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e, bool internetStatus, bool localStatus)
        {

        }
    }
}
