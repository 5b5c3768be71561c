using System;
using Android.OS;
using Android.Views;

namespace Bralalia.Principal
{
    /// <summary>
    /// Cover of the ecosystem, shown in FragmentContainer when nothing of the drawer is open.
    /// </summary>
    public class DrawerFragmentPortada : AndroidX.Fragment.App.Fragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Activity.Title = GetString(Resource.String.EcosistemaBlick);
            return inflater.Inflate(Resource.Layout.DrawerFragmentPortada, container, false);
        }

        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                GC.Collect();
            }
            catch
            {
            }
        }
    }
}
