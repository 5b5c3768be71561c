using AndroidX.Fragment.App;

namespace Bralalia.Integration.Utils
{
    /// <summary>
    /// Tabs of the integration screen: 0 = validation code, 1 = OAuth2 connections. The fragments
    /// are built once, so GetItem(0) is the code page that is on screen.
    /// </summary>
    public class AjustesIntegrationTabsPagerAdapter : FragmentPagerAdapter
    {
        private AjustesIntegrationFragmentPrincipal Principal;
        private Fragment[] Pages = new Fragment[] { new AjustesIntegrationFragmentVCode(), new AjustesConnectionsFragmentPrincipal() };

        public AjustesIntegrationTabsPagerAdapter(FragmentManager fm, AjustesIntegrationFragmentPrincipal principal) : base(fm)
        {
            Principal = principal;
        }

        public override int Count
        {
            get { return Pages.Length; }
        }

        public override Fragment GetItem(int position)
        {
            return Pages[position];
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            if (position == 0)
            {
                return new Java.Lang.String(Principal.GetString(Resource.String.title_validation_code));
            }
            return new Java.Lang.String(Principal.GetString(Resource.String.title_fragment_connections));
        }
    }
}
