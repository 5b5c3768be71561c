/*
 * Shows the associate screen and hands its input to a background request. OnCreateView inflates
 * the layout, binds the two text fields, sets the activity title and adds a menu to the host
 * activity's bottom toolbar. A tap on the associate menu item runs UpdateAssociate, which checks
 * connectivity and starts an AssociateService task that reads txtInvitation from this fragment.
 * OnDestroy removes the toolbar groups again and releases the invitation field. The host must be a
 * DrawerActivityPrincipal, because InitBottomToolBar casts Activity to it and OnDestroy uses that
 * stored reference.
 */
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using Android.Graphics.Drawables;
using AndroidX.AppCompat.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment;
using AndroidX.Fragment.App;
using Android.Net;
using Bralalia.Comunicaciones;
using Bralalia.Linkers.Administrador.Asociar_Home;
using Core.Errors;
using Java.Lang;
using System;
using Bralalia.Principal.Utils;
using AndroidX.ViewPager.Widget;
using Android.Content.Res;
using AndroidX.CardView.Widget;
using Android.Graphics.Drawables.Shapes;
using Android.Preferences;
using Android.Content.PM;
using Android.Media;

namespace Bralalia.Ajustes.Associate
{
    public class AssociateFragment : Fragment, IToolBarListener
    {
        /// <summary>
        /// Public so AssociateService can reach the fragment's fields; of the two, only
        /// txtInvitation is read by that task.
        /// </summary>
        public EditText txtUser;
        public EditText txtInvitation;

        /// <summary>
        /// Set by InitBottomToolBar from the host activity; OnDestroy uses it to remove the toolbar
        /// groups, and if it was never set the null access is caught there.
        /// </summary>
        public DrawerActivityPrincipal MainActivity;

        View rootview;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            try
            {

                rootview = inflater.Inflate(Resource.Layout.associate_fragment, container, false);


                init(rootview);
                Activity.Title = GetString(Resource.String.title_configurator);

                InitBottomToolBar(Resource.Menu.bottom_toolbar_simple);

                // Lets the fragment take part in its activity's options menu.
                HasOptionsMenu = true;

                return rootview;

            }

            catch
            {
                // Returns the view if it was inflated, or null when inflation itself failed.
                return rootview;
            }




        }



        public override void OnDestroy()
        {
            try
            {

                base.OnDestroy();
                // Removes the items this screen added to the shared bottom toolbar, by group id,
                // so they do not stay on the toolbar once the fragment is gone; base.OnDestroy has
                // already run, so a failure here does not skip the base teardown.
                MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.associate_toolbar);
                MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.generate_invitation_toolbar);

                Dispose();

            }

            catch
            {

            }


        }

        public void ToolbarBottom_MenuItemClick(object sender, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e)
        {
            // Only the menu_associate item starts the request; every other item id is ignored.
            if (e.Item.ItemId == Resource.Id.menu_associate)
            {
                try
                {
                    UpdateAssociate();
                }

                catch
                {

                }

            }
        }

        public void UpdateAssociate()
        {
            try
            {
                // Refreshes the connection state that isConexion then reports.
                ComunicacionesClase.ComprobarComunicaciones();

                if (ComunicacionesClase.isConexion())
                {

                    AssociateService s = new AssociateService(this.Activity, this);

                    try
                    {
                        // Prefers the thread pool executor so the task can run alongside other
                        // AsyncTasks; if that call throws, it falls back to plain Execute.
                        s.ExecuteOnExecutor(AsyncTask.ThreadPoolExecutor);
                    }
                    catch
                    {
                        s.Execute();
                    }


                }
                else
                {
                    // Without a connection no task starts, and the user sees the message for error
                    // code 755 instead.
                    Toast.MakeText(Activity, clsErrorCode.getErrorMessage(755), ToastLength.Long).Show();
                }
            }
            catch
            {
                Toast.MakeText(Activity, clsErrorCode.getErrorMessage(760), ToastLength.Long).Show();
            }
        }


        void init(View view)
        {

            try
            {

                // FindViewById returns null for an id missing from the layout rather than
                // throwing, so the toast only appears if the lookup itself throws.
                txtInvitation = view.FindViewById<EditText>(Resource.Id.txtInvitation);
                txtUser = view.FindViewById<EditText>(Resource.Id.txtUser);


            }

            catch
            {
                Toast.MakeText(Activity, clsErrorCode.getErrorMessage(751), ToastLength.Long).Show();
            }
        }



        void InitBottomToolBar(int menuId = 0)
        {
            // The cast throws for any other activity type; OnCreateView's catch then returns the
            // inflated view without the toolbar menu and with HasOptionsMenu left unset.
            MainActivity = (DrawerActivityPrincipal)Activity;

            // A menuId of 0 means no menu is added; only the cast above is done.
            if (menuId != 0)
            {
                MainActivity.BottomToolbar.InflateMenu(menuId);
            }

        }

        /// <summary>
        /// Releases the invitation field's native peer, drops the reference and forces a garbage
        /// collection, ignoring errors at each step.
        /// </summary>
        public void Dispose()
        {
            try
            {

                try
                {
                    if (txtInvitation != null) txtInvitation.Dispose();
                }
                catch
                {
                }

                try
                {
                    txtInvitation = null;
                }
                catch
                {

                }

                System.GC.Collect();

            }
            catch
            {

            }
        }

    }
}
