/*
 * Runs XML-defined view animations on image, text and layout views. Every method loads a fresh
 * Animation from a resource using the activity in ActivityContext, resets it, clears whatever the
 * view is running and starts the new one. Some methods override the resource duration with 3000 or
 * 4000 ms. The fade-out-then-in method chains its two animations through the AnimationEnd event.
 */
using AndroidX.AppCompat.Widget;
using Android.App;
using Android.Views;
using Android.Widget;
using Android.Views.Animations;
using Resource = Bralalia.Resource;

namespace Bralalia.Principal.Utils
{

    //THIS CLASS WILL HANDLE USER INTERFACE IMAGES AND SCREENS ANIMATIONS

    public class AnimationManager
    {
        //PROPERTIES

        public Activity ActivityContext;

        //CONSTRUCTOR

        public AnimationManager(Activity _context)
        {
            // Every animation load uses this activity as its context, so it must be set before any
            // method runs.
            ActivityContext = _context;
        }

        //PUBLIC METHODS

        //IMAGES

        public void InitAnimationSlideInTop(AppCompatImageView img)
        {
            // Reset and ClearAnimation let a view that is already animating restart cleanly from
            // the first frame.
            Animation animation = AnimationUtils.LoadAnimation(ActivityContext, Resource.Animation.slide_in_top);
            animation.Reset();
            img.ClearAnimation();
            img.StartAnimation(animation);
        }

        /// <summary>
        /// No duration is set here, so timing and repeat behaviour come entirely from the turn
        /// resource.
        /// </summary>
        public void InitAnimationRotate(AppCompatImageView img)
        {
            Animation animation = AnimationUtils.LoadAnimation(ActivityContext, Resource.Animation.turn);
            animation.Reset();
            img.ClearAnimation();
            img.StartAnimation(animation);
        }

        //SCREENS

        public void InitAnimationFadeIn(TextView tv)
        {
            Animation animation = AnimationUtils.LoadAnimation(ActivityContext, Resource.Animation.fade_in);
            animation.Reset();
            // The 3000 ms duration overrides whatever the XML resource sets.
            animation.Duration = 3000;
            tv.ClearAnimation();
            tv.StartAnimation(animation);
        }

        /// <summary>
        /// Same 3000 ms fade as the TextView version, but on a whole RelativeLayout, so every child
        /// fades along with it.
        /// </summary>
        public void InitAnimationFadeInContainer(RelativeLayout rl)
        {
            Animation animation = AnimationUtils.LoadAnimation(ActivityContext, Resource.Animation.fade_in);
            animation.Reset();
            animation.Duration = 3000;
            rl.ClearAnimation();
            rl.StartAnimation(animation);
        }

        /// <summary>
        /// The overload is chosen by the argument's static type; a LinearLayout gets 4000 ms, one
        /// second longer than the RelativeLayout overload.
        /// </summary>
        public void InitAnimationFadeInContainer(LinearLayout linear)
        {
            Animation animation = AnimationUtils.LoadAnimation(ActivityContext, Resource.Animation.fade_in);
            animation.Reset();
            animation.Duration = 4000;
            linear.ClearAnimation();
            linear.StartAnimation(animation);
        }

        public void InitAnimationFadeOutContainer(LinearLayout linear)
        {
            // Uses the fade_out resource with the same duration as InitAnimationFadeInContainer
            // for a LinearLayout.
            Animation animation = AnimationUtils.LoadAnimation(ActivityContext, Resource.Animation.fade_out);
            animation.Reset();
            animation.Duration = 4000;
            linear.ClearAnimation();
            linear.StartAnimation(animation);
        }

        /// <summary>
        /// A view animation only changes how the view is drawn, so the view's Visibility is left as
        /// it was; callers that want it hidden must set that themselves.
        /// </summary>
        public void InitAnimationFadeOut(ImageView img)
        {
            Animation animation = AnimationUtils.LoadAnimation(ActivityContext, Resource.Animation.fade_out);
            animation.Reset();
            animation.Duration = 4000;
            img.ClearAnimation();
            img.StartAnimation(animation);
        }

        /// <summary>
        /// ImageView counterpart of InitAnimationFadeOut, with the same 4000 ms, so the two can be
        /// paired as a symmetric swap.
        /// </summary>
        public void InitAnimationFadeInImg(ImageView img)
        {
            Animation animation = AnimationUtils.LoadAnimation(ActivityContext, Resource.Animation.fade_in);
            animation.Reset();
            animation.Duration = 4000;
            img.ClearAnimation();
            img.StartAnimation(animation);
        }

        public void InitAnimationFadeOutIn(TextView tv)
        {
            //OUT FIRST
            Animation animation = AnimationUtils.LoadAnimation(ActivityContext, Resource.Animation.fade_out);
            // The fade-in starts once the fade-out has ended.
            animation.Reset();
            // The handler is attached to this freshly loaded instance only, so calling the method
            // repeatedly does not stack handlers on a shared animation.
            animation.AnimationEnd += (sender, e) =>
            {
                //IN SECOND
                Animation animationIn = AnimationUtils.LoadAnimation(ActivityContext, Resource.Animation.fade_in);
                animationIn.Reset();
                animationIn.RepeatMode = RepeatMode.Infinite;
                // Drops the finished fade-out from the view before the fade-in starts on it.
                tv.ClearAnimation();
                tv.StartAnimation(animationIn);
            };
            tv.ClearAnimation();
            tv.StartAnimation(animation);
        }

        /// <summary>
        /// Duration and scaling come from the pop_up resource, since nothing is overridden here.
        /// </summary>
        public void InitAnimationPopUp(AppCompatImageView img)
        {
            Animation animation = AnimationUtils.LoadAnimation(ActivityContext, Resource.Animation.pop_up);
            animation.Reset();
            img.ClearAnimation();
            img.StartAnimation(animation);
        }

    }
}
