/*
 * First page of the integration tabs, holding the view where a validation code appears. Its
 * options callback makes the readRefresh item visible. A tap on that item is handled by
 * AjustesIntegrationFragmentPrincipal, which calls GenerateCode with the pager's first child view.
 * GenerateCode checks connectivity and starts ValidationCodeService on that view, and OnDestroy
 * removes group m and drops the view references.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using Bralalia.Comunicaciones;
using Bralalia.Linkers.Ifjj;
using Bralalia.Principal.Utils;
using Bralalia.Services;
using Core.Errors;
using static Bralalia.Principal.Utils.DialogManager;
using System;
using AndroidX.Legacy.App;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Bralalia.Integration
{
    public class AjustesIntegrationFragmentVCode : Fragment
    {
        RelativeLayout RelativeLayoutMain;
        public TextView TxtValidationCode;
        public View view;

        public Activity activity;
        public DrawerActivityPrincipal MainActivity;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.fragment_integration_viewpager_view1, container, false);

            Init(view);

            // Needed so that OnCreateOptionsMenu runs and shows the refresh item.
            HasOptionsMenu = true;

            return view;
        }

        public override void OnAttach(Context activity)
        {
            base.OnAttach(activity);

            this.activity = (Activity)activity;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            try
            {
                // MainActivity is only set in OnCreateOptionsMenu, so this can throw; the
                // exception is logged and the references below are cleared anyway.
                MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.m);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }

            RelativeLayoutMain = null;
            TxtValidationCode = null;
            view = null;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            //Se obtiene el DrawerActivityPrincipal
            MainActivity = (DrawerActivityPrincipal)Activity;

            // The connections list hides this same item, so this page shows it again whenever its
            // menu is created; FindItem returns null when the menu was not inflated.
            if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.readRefresh) != null)
            {
                MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.readRefresh).SetVisible(true);
            }
                
        }

        /// <summary>
        /// The activity and the view come from the caller, so the service works on whatever page
        /// view is passed in; the offline toast uses this fragment's own Activity.
        /// </summary>
        public void GenerateCode(Activity activity, View currentView)
        {
            ComunicacionesClase.ComprobarComunicaciones();

            if (ComunicacionesClase.isConexion() == true)
            {
                ValidationCodeService new_Thread = new ValidationCodeService(activity, this, currentView);
                // If the thread-pool start throws, Execute runs the task on the default serial
                // executor.
                try { new_Thread.ExecuteOnExecutor(AsyncTask.ThreadPoolExecutor); }
                catch { new_Thread.Execute(); }
            }
            else { Toast.MakeText(Activity, clsErrorCode.getErrorMessage(clsErrorCode.CODIGO_ERROR_CONEXION), ToastLength.Long).Show(); }
        }

        private void Init(View view)
        {
            RelativeLayoutMain = view.FindViewById<RelativeLayout>(Resource.Id.RelativeLayoutMain);
            TxtValidationCode = view.FindViewById<TextView>(Resource.Id.TxtValidationCode);
        }

        private bool getValidationCode()
        {
            return true;
        }

        /// <summary>
        /// Frees the Java wrappers of the views, clears the fields, runs the collector and
        /// suppresses finalization, with every step swallowing its own exceptions.
        /// </summary>
        public void Dispose()
        {
            //Se inicializa el recolector de basura
            try
            {
                base.Dispose(true);

                //Se eliminan las variables de memoria
                try
                {
                    RelativeLayoutMain.Dispose();
                    TxtValidationCode.Dispose();
                    view.Dispose();
                }
                catch { }

                //Se settean las variables a nulas
                try
                {
                    RelativeLayoutMain = null;
                    TxtValidationCode = null;
                    view = null;
                }
                catch { }

                //Se fuerza el recolector de basura
                GC.Collect();
                GC.SuppressFinalize(this);
            }
            catch { }
        }
    }
}
