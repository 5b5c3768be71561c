/*
 * Inflates the empty-room layout without attaching it, stores it in view and enables options-menu
 * callbacks; any exception returns the base implementation's view instead.
 */
using Android.App;
using Android.OS;
using Android.Views;

namespace Bralalia.Services.Home.None
{
    /// <summary>
    /// Placeholder fragment that only inflates the empty-room layout.
    /// </summary>
    public class ServicesRoomFragmentNone : AndroidX.Fragment.App.Fragment
    {
        public View view;

        public Activity activity;

        public override View OnCreateView(LayoutInflater inflater
            , ViewGroup container
            , Bundle savedInstanceState)
        {
            try
            {
                // The false argument keeps the inflated view unattached, since the fragment
                // manager adds it to container.
                view = inflater.Inflate(Resource.Layout
                                                .S17_Services_Room_None
                                            , container
                                            , false);

                // Reached only when inflation succeeds, so the fallback view gets no options menu.
                this.HasOptionsMenu = true;

                return view;
            }
            catch { return base.OnCreateView(inflater, container, savedInstanceState); }
        }


    }
}
