/*
 * Inflates the empty-home layout as this fragment's view and turns on options-menu callbacks,
 * falling back to the base view if inflation throws.
 */
using Android.App;
using Android.OS;
using Android.Views;

namespace Bralalia.Services.Home.None
{
    /// <summary>
    /// Placeholder fragment that only inflates the empty-home layout.
    /// </summary>
    public class ServicesHomeFragmentNone : AndroidX.Fragment.App.Fragment
    {
        public View view;

        public Activity activity;

        public override View OnCreateView(LayoutInflater inflater
            , ViewGroup container
            , Bundle savedInstanceState)
        {
            try
            {
                // Passing false lets the fragment manager attach the returned view to container
                // itself.
                view = inflater.Inflate(Resource.Layout
                                                .S17_HomeNone
                                            , container
                                            , false);

                // Set only after a successful inflate; if Inflate throws, this is skipped.
                this.HasOptionsMenu = true;

                return view;
            }
            catch { return base.OnCreateView(inflater, container, savedInstanceState); }
        }
    }
}
