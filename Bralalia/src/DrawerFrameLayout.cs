using Android.Content;
using Android.Util;
using Android.Widget;

namespace Bralalia
{
    /// <summary>
    /// Panel of the navigation drawer that holds the NavItem rows. Declared in the layout
    /// FragmentContainer (ids ListContainerContainer and scrimInsetsFrameLayout).
    /// </summary>
    public class DrawerFrameLayout : FrameLayout
    {
        public DrawerFrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
