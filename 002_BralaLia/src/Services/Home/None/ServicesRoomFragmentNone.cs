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
            // The catch calls OnCreateView again, so an inflate failure that keeps recurring never
            // returns.
            try
            {
                view = inflater.Inflate(Resource.Layout
                                                .S17_Services_Room_None
                                            , container
                                            , false);

                this.HasOptionsMenu = true;

                return view;
            }
            catch { return this.OnCreateView(inflater, container, savedInstanceState); }
        }


    }
}
