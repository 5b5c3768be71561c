/*
 * The launcher activity, kept out of history. It shows the splash layout, starts a CuentaAtras
 * built with 5000 and 5000 ms and given both this activity and a new DrawerActivityPrincipal, and
 * then plays a bubble animation on Layout1 and a fade-in on the logo. If starting the animations
 * throws, it is retried once without clearing Layout1.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Java.Interop;
using AndroidX.AppCompat.App;
using Bralalia.Principal.Utils;
using SupportActionBar = AndroidX.AppCompat.App.ActionBar;
using Android.Media;
using Android.Graphics.Drawables;


namespace Bralalia
{
    [Activity(Label = "@string/app_name", NoHistory = true, MainLauncher = true)]
    public class SplashActivity : AppCompatActivity
    {
        bool ClearAnimationResult = true;
        protected override void OnCreate(Bundle bundle)
        {

            base.OnCreate(bundle);
            SetContentView(Resource.Layout.SplashScreenMDCLayout1);

            DrawerActivityPrincipal activity = new DrawerActivityPrincipal();
            // The countdown is started before the animations, so its timing does not depend on
            // whether they succeed.
            CuentaAtras TiempoMinimoEspera = new CuentaAtras(5000, 5000, this, activity);
            TiempoMinimoEspera.Start();


            iniciarAnimacion(true);
        }



        public void iniciarAnimacion(bool clearAnimationResult)
        {
            try
            {
                Animation Animate = AnimationUtils.LoadAnimation(this, Resource.Animation.bubble);
                // Reset makes the loaded animation start from its beginning.
                Animate.Reset();

                LinearLayout Layout1 = FindViewById<LinearLayout>(Resource.Id.Layout1);

                // Layout1 is cleared only on the first attempt; the retry passes false and skips
                // it.
                if (clearAnimationResult)
                { Layout1.ClearAnimation(); }

                Layout1.StartAnimation(Animate);



                Animate = AnimationUtils.LoadAnimation(this, Resource.Animation.fadein);
                Animate.Reset();

                View Image_logo = FindViewById<ImageView>(Resource.Id.LogoBlick);
                // The logo is cleared on every attempt, unlike Layout1.
                Image_logo.ClearAnimation();
                Image_logo.StartAnimation(Animate);

            }
            catch
            {
                // Retries once with clearAnimationResult set to false; if that attempt also fails,
                // the animation is skipped.
                if (clearAnimationResult)
                { iniciarAnimacion(false); }
            }
        }


    }
}
