/*
 * Fragment that asks the server for a new invitation code. OnAttach keeps the host activity, and
 * OnCreateView inflates the layout, lets Init find the text views and fill them with placeholder
 * labels, then adds a menu to the host's shared bottom toolbar. A tap on the generate item checks
 * connectivity and starts InvitationService, which receives this fragment; the text views are
 * public fields, so code holding the fragment can reach them. OnDestroy takes the menu groups back
 * off the shared toolbar and releases the views.
 */
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;

using Android.Content;
using Android.Net;
using Android.Preferences;
using Bralalia.Comunicaciones;

using AndroidX.CardView.Widget;
using MaterialCardView = Google.Android.Material.Card.MaterialCardView;
using AndroidX.Fragment.App;
using AndroidX.AppCompat.Widget;
using Core.Errors;
using Bralalia.Linkers.Administrador.Invitation;
using Bralalia.Principal.Utils;
using System;
using Android.Graphics.Drawables.Shapes;
using Google.Android.Material.Button;
using Google.Android.Material.Card;
using Google.Android.Material.Tooltip;
using Java.Lang;

namespace Bralalia.Ajustes.Invitation
{
    /// <summary>
    /// Screen that asks the server for a new invitation code for other users to join this home.
    /// </summary>
    public class InvitationActivity : Fragment, IToolBarListener
    {

        RelativeLayout relativeLayoutMain;
        public TextView txtDate;
        public TextView txtInvitation;

        public Android.App.Activity activity;
        public View view;
        public DrawerActivityPrincipal MainActivity;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                // The base result is discarded; the fragment returns the view it inflates itself
                // on the next line.
                base.OnCreateView(inflater, container, savedInstanceState);

                view = inflater.Inflate(Resource.Layout.invitation_activity, container, false);
                // If a view ID is not found, the field stays null, getInvitation fails inside its
                // own catch and returns false, and the screen still loads.
                Init(view);

                Activity.Title = GetString(Resource.String.title_invitation);

                // Needs the host to be a DrawerActivityPrincipal. If the cast fails, the outer
                // catch returns the view without the menu and MainActivity stays null.
                InitBottomToolBar(Resource.Menu.bottom_toolbar_simple);

                HasOptionsMenu = true;

                return view;
            }

            catch
            {
                // Returns whatever view was inflated before the error, if any.
                return view;
            }
        }


        public override void OnAttach(Context activity)
        {
            base.OnAttach(activity);
            this.activity = (Android.App.Activity)activity;

        }

        public override void OnDestroy()
        {

            base.OnDestroy();
            // Removes this screen's group from the shared bottom toolbar. If OnCreateView never
            // set MainActivity, this throws, and nothing here catches it.
            MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.generate_invitation_toolbar);
            MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.associate_toolbar);
            // Runs after the groups are removed. If a RemoveGroup call throws, the views are not
            // released.
            Dispose();

        }

        public void ToolbarBottom_MenuItemClick(object sender, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e)
        {
            // The shared toolbar can also hold other screens' items, so only this ID starts a
            // request. Any exception from GenerateInvitation is swallowed here.
            if (e.Item.ItemId == Resource.Id.menu_generate_invitation)
            {
                try
                {
                    GenerateInvitation();
                }

                catch
                {

                }
            }
        }

        public void GenerateInvitation()
        {
            // There is no try in this method, so a throw from the connectivity check reaches the
            // click handler's empty catch and nothing is shown.
            ComunicacionesClase.ComprobarComunicaciones();

            if (ComunicacionesClase.isConexion())
            {
                InvitationService s = new InvitationService(Activity, this);

                // The task goes to the thread pool, and Execute on the default executor is the
                // fallback when that call throws.
                try
                {
                    s.ExecuteOnExecutor(AsyncTask.ThreadPoolExecutor);

                }

                catch
                {
                    s.Execute();
                    
                }

            }
            else
            {
                // Without a connection the user sees message 155 and no task is started.
                Toast.MakeText(Activity, clsErrorCode.getErrorMessage(155), ToastLength.Long).Show();
            }

        }

        bool getInvitation()
        {
            try
            {

                // Shows the placeholder labels until an invitation code has been generated.
                txtDate.Text = GetString(Resource.String.label_date);
                txtInvitation.Text = GetString(Resource.String.label_invitation);

                return true;
            }

            catch
            {
                return false;
            }
            
        }

        void Init(View view)
        {
            relativeLayoutMain = view.FindViewById<RelativeLayout>(Resource.Id.relativeLayoutMainInvitation);
            txtDate = view.FindViewById<TextView>(Resource.Id.txtDateInvitation);
            txtInvitation = view.FindViewById<TextView>(Resource.Id.txtInvitation);

            getInvitation();


        }

        void InitBottomToolBar(int menuId = 0)
        {
            MainActivity = (DrawerActivityPrincipal)Activity;


            // A menuId of 0 leaves the shared toolbar unchanged, but MainActivity is still set for
            // OnDestroy.
            if (menuId != 0)
            {
                MainActivity.BottomToolbar.InflateMenu(menuId);
            }

        }

        /// <summary>
        /// Releases the views, then runs both the .NET and the Java garbage collectors.
        /// </summary>
        public void Dispose()
        {
            try
            {



                try
                {
                    // All three disposals share one try, so a throw skips the remaining ones. The
                    // next block still sets every field to null.
                    if (relativeLayoutMain != null) relativeLayoutMain.Dispose();
                    if (txtDate != null) txtDate.Dispose();
                    if (txtInvitation != null) txtInvitation.Dispose();





                }
                catch
                {
                }

                try
                {
                    relativeLayoutMain = null;
                    txtDate = null;
                    txtInvitation = null;

                }
                catch
                {

                }

                System.GC.Collect();

                Runtime.GetRuntime().Gc();

            }
            catch
            {

            }
        }

    }


}
