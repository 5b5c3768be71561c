/*
 * Contract for handling bottom toolbar item clicks, which the linking assistant fragment
 * implements for its help item.
 */
using AndroidX.AppCompat.Widget;
using Android.Widget;
using AndroidX.Fragment.App;
using Android.Content;
using static Android.Views.View;
using AndroidX.AppCompat.App;

public interface IToolBarListener
{
    void ToolbarBottom_MenuItemClick(object seder, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e);

}
