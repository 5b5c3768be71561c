/*
 * Contract for handling toolbar menu item clicks on behalf of a view pager.
 */
using AndroidX.AppCompat.Widget;


public interface IViewPagerListener
{
    void ViewPager_MenuItemClick(object seder, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e);
}
