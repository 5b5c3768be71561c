/*
 * Builds the settings screen. It inflates a layout of clickable panels, and each panel replaces
 * the content of fragment_container with another settings fragment and adds a back-stack entry.
 * Which panels respond depends on AssociateDatabase.Existe for the current clsEnvironment Id and
 * Home. When that returns true, the version, reset and invitation panels get no handlers and are
 * shown greyed and disabled. OnResume pops back to the entry named "Ajustes" when a fragment
 * tagged "Ajustes" is found, and OnDestroy releases the panel handlers and references through
 * Dispose.
 */
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Bralalia.Ajustes.Invitation;
using Bralalia.Ajustes.ResetHome;
using Bralalia.Ajustes.Vinculation;
using Bralalia.Ajustes.Wifi;
using Bralalia.Ajustes.DatosAcceso;
using Bralalia.Ajustes.Associate;
using Bralalia.Principal.Utils;
using Core.Environment;
using Modelo.Wifi;
using Modelo.Associates;
using Java.Lang;
using Android.Graphics;

namespace Bralalia.Ajustes
{
    public class AjustesFragmentPrincipal : Fragment
    {
        /// <summary>
        /// Called from OnDestroy after base.OnDestroy. Each of the three phases sits in its own
        /// try, so a null panel (for example when OnCreateView failed before init ran) only skips
        /// the rest of that phase, and the next phase still runs.
        /// </summary>
        public void Dispose()
        {
            try
            {
                // desinscribir eventos
                PanelActualizar.Click -= PanelAssociate_Click;
                PanelAcceso.Click -= PanelAcceso_Click;
                PanelWifi.Click -= PanelWifi_Click;
                PanelVersion.Click -= PanelVersion_Click;
                PanelAssociate.Click -= PanelReset_Click;
                PanelEmail.Click -= PanelInvitation_Click;
            }
            catch { }

            try
            {
                // liberar referencias
                PanelActualizar.Dispose();
                PanelAcceso.Dispose();
                PanelWifi.Dispose();
                PanelVersion.Dispose();
                PanelAssociate.Dispose();
                PanelEmail.Dispose();
            }
            catch { }

            try
            {
                // propiedad a vacio
                PanelActualizar = null;
                PanelAcceso = null;
                PanelWifi = null;
                PanelVersion = null;
                PanelAssociate = null;
                PanelEmail = null;
            }
            catch { }

            // necesario para liberar la memoria
            System.GC.Collect();
        }

        //==============================================================

        private RelativeLayout PanelActualizar;
        private RelativeLayout PanelAcceso;
        private RelativeLayout PanelWifi;
        private RelativeLayout PanelVersion;
        /// <summary>
        /// TxtVersion, TxtAjustesReset and TxtAjustesInvitation are looked up only in the else
        /// branch of init, so they stay null while AssociateDatabase.Existe returns false.
        /// </summary>
        private TextView TxtVersion;
        /// <summary>
        /// Holds the view with id panelreset, and init wires it to PanelReset_Click;
        /// PanelActualizar holds the panelAssociate view and opens AssociateFragment.
        /// </summary>
        private RelativeLayout PanelAssociate;
        private TextView TxtAjustesReset;
        private RelativeLayout PanelEmail;
        private TextView TxtAjustesInvitation;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The orientation is set on the hosting activity, not on this fragment, so it stays in
            // effect after the user leaves this screen unless another screen changes it.
            Activity.RequestedOrientation = ScreenOrientation.Portrait;

            // título del Fragment
            Activity.Title = GetString(Resource.String.AjustesTitle);

            // mostrar Toolbar
            if (Activity.ActionBar != null)
            {
                // Standard navigation mode shows the action bar title without tabs or a drop-down
                // list.
                Activity.ActionBar.NavigationMode = Android.App.ActionBarNavigationMode.Standard;
            }
        }
        public override void OnResume()
        {
            // Setting the title again on resume restores it when the user returns here from a
            // fragment that changed Activity.Title.
            Activity.Title = GetString(Resource.String.AjustesTitle);

            FragmentManager FragMgr = Activity.SupportFragmentManager;
            // The panel handlers add back-stack entries named "Ajustes", "WifisFragmentList" or
            // "VincAssistant1". PopBackStack with Inclusive removes the entry named "Ajustes" and
            // every entry above it. The pop is asynchronous and removes nothing if no entry has
            // that name.
            if (FragMgr.FindFragmentByTag("Ajustes") != null)
            {
                // Convert.ToInt32 turns the enum into the int flag value that this binding of
                // PopBackStack takes.
                FragMgr.PopBackStack("Ajustes", Convert.ToInt32(Android.App.PopBackStackFlags.Inclusive));
            }

            base.OnResume();
        }
        /// <summary>
        /// If inflation throws, the catch returns no view instead of retrying, so a failure that
        /// keeps repeating cannot recurse.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                var rootView = inflater.Inflate(Resource.Layout.ajustesfragmentprincipal, container, false);
                HasOptionsMenu = true; //set this to true if the fragment has menu options (delete/search)
                // init must run before the view is returned, because it looks up the panels and
                // attaches their Click handlers.
                init(rootView);
                return rootView;
            }
            catch { return null; }
        }
        public override void OnDestroy()
        {
            try
            {
                // base.OnDestroy runs first and Dispose second, and the catch swallows anything
                // either call throws.
                base.OnDestroy();
                Dispose();
            }
            catch { }
        }
        public override void OnActivityResult(int requestCode, int resultCode, Intent intent)
        {
            // Acts only when the result is Result.FirstUser and the request code equals this
            // fragment's Id. It then pops the top entry of FragmentManager at once, if there is
            // one, and commits the transaction begun above.
            if (resultCode == (int)Android.App.Result.FirstUser && requestCode == Id)
            {
                var manager = FragmentManager;
                var trans = manager.BeginTransaction();
                if (manager.BackStackEntryCount > 0)
                {
                    manager.PopBackStackImmediate();
                    trans.Commit();
                }
                // The result intent is broadcast whether or not a back-stack entry was popped.
                Activity.SendBroadcast(intent);
            }
        }

        // Eventos ////////////////////////////////////////////////////

        private void PanelAssociate_Click(object sender, EventArgs e)
        {
            // Replaces this fragment with AssociateFragment under the entry name "Ajustes", which
            // is the name OnResume pops by.
            AssociateFragment Fg = new AssociateFragment();
            FragmentTransaction FT = Activity.SupportFragmentManager.BeginTransaction();
            FT.Replace(Resource.Id.fragment_container, Fg);
            FT.AddToBackStack("Ajustes");
            FT.Commit();
        }
        private void PanelAcceso_Click(object sender, EventArgs e)
        {
            // AdminActivity goes through the same fragment Replace into fragment_container as the
            // other panels.
            AdminActivity Fg = new AdminActivity();
            FragmentTransaction FT = Activity.SupportFragmentManager.BeginTransaction();
            FT.Replace(Resource.Id.fragment_container, Fg);
            FT.AddToBackStack("Ajustes");
            FT.Commit();
        }
        private void PanelWifi_Click(object sender, EventArgs e)
        {
            WifisFragmentList Fg = new WifisFragmentList();
            FragmentTransaction FT = Activity.SupportFragmentManager.BeginTransaction();
            // The four animations apply, in order, to enter and exit for this transaction and to
            // popEnter and popExit when the entry is popped.
            FT.SetCustomAnimations(Resource.Animation.enter_from_left, Resource.Animation.out_to_right, Resource.Animation.enter_from_right, Resource.Animation.out_to_left);
            FT.Replace(Resource.Id.fragment_container, Fg);
            // This entry is named "WifisFragmentList", not "Ajustes", so OnResume does not look
            // for it by name.
            FT.AddToBackStack("WifisFragmentList");
            FT.Commit();
        }
        private void PanelVersion_Click(object sender, EventArgs e)
        {
            VincAssistant1 Fg = new VincAssistant1();
            FragmentTransaction FT = Activity.SupportFragmentManager.BeginTransaction();
            FT.SetCustomAnimations(Resource.Animation.enter_from_left, Resource.Animation.out_to_right, Resource.Animation.enter_from_right, Resource.Animation.out_to_left);
            FT.Replace(Resource.Id.fragment_container, Fg);
            // Also named after its own fragment, with the same animation set as the Wi-Fi panel.
            FT.AddToBackStack("VincAssistant1");
            FT.Commit();
        }
        private void PanelReset_Click(object sender, EventArgs e)
        {
            ResetFragment Fg = new ResetFragment();
            FragmentTransaction FT = Activity.SupportFragmentManager.BeginTransaction();
            FT.Replace(Resource.Id.fragment_container, Fg);
            FT.AddToBackStack("Ajustes");
            FT.Commit();
        }
        private void PanelInvitation_Click(object sender, EventArgs e)
        {
            InvitationActivity Fg = new InvitationActivity();
            FragmentTransaction FT = Activity.SupportFragmentManager.BeginTransaction();
            FT.Replace(Resource.Id.fragment_container, Fg);
            FT.AddToBackStack("Ajustes");
            FT.Commit();
        }

        // Private ////////////////////////////////////////////////////

        private void init(View view)
        {
            // FindViewById returns null for an id missing from the layout. The Click subscription
            // below would then throw, and the catch in OnCreateView turns that into a null view.
            PanelActualizar = view.FindViewById<RelativeLayout>(Resource.Id.panelAssociate);
            PanelAcceso = view.FindViewById<RelativeLayout>(Resource.Id.panelAcceso);
            PanelWifi = view.FindViewById<RelativeLayout>(Resource.Id.panelWifi);
            PanelVersion = view.FindViewById<RelativeLayout>(Resource.Id.panelVersion);
            PanelAssociate = view.FindViewById<RelativeLayout>(Resource.Id.panelreset);
            PanelEmail = view.FindViewById<RelativeLayout>(Resource.Id.panelemail);

            //crear eventos
            PanelActualizar.Click += PanelAssociate_Click;
            PanelAcceso.Click += PanelAcceso_Click;
            PanelWifi.Click += PanelWifi_Click;

            // The check runs once each time the view is created, so a change in the database shows
            // only after the view is rebuilt. When Existe returns true, the three panels stay
            // visible but get replacement text in LightGray and no handlers.
            if (!AssociateDatabase.GetDatabase().Existe(clsEnvironment.Id, clsEnvironment.Home))
            {
                PanelVersion.Click += PanelVersion_Click;
                PanelAssociate.Click += PanelReset_Click;
                PanelEmail.Click += PanelInvitation_Click;
            }
            else
            {
                TxtVersion = view.FindViewById<TextView>(Resource.Id.txtversion);
                TxtVersion.Text = GetString(Resource.String.AjustesVersionDisable);
                TxtVersion.SetTextColor(Android.Graphics.Color.LightGray);
                // Enabled false makes the panel ignore touches, so it needs no click handler in
                // this branch.
                PanelVersion.Activated = false;
                PanelVersion.Enabled = false;

                TxtAjustesReset = view.FindViewById<TextView>(Resource.Id.txtreset);
                TxtAjustesReset.Text = GetString(Resource.String.AjustesResetHomeDisable);
                TxtAjustesReset.SetTextColor(Android.Graphics.Color.LightGray);
                PanelAssociate.Activated = false;
                PanelAssociate.Enabled = false;

                TxtAjustesInvitation = view.FindViewById<TextView>(Resource.Id.txtemail);
                TxtAjustesInvitation.Text = GetString(Resource.String.AjusteshomeinvitationDisable);
                TxtAjustesInvitation.SetTextColor(Android.Graphics.Color.LightGray);
                PanelEmail.Activated = false;
                PanelEmail.Enabled = false;
            }
        }
    }
}
