// Stand-in for Com.Airbnb.Xamarin.Forms.Lottie (not served here): AnimationView with Animation and AutoPlay, and its renderer's Init.
using Xamarin.Forms;

namespace Lottie.Forms
{
    public class AnimationView : View
    {
        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create("Animation", typeof(string), typeof(AnimationView), null, propertyChanged: (b, o, n) => ((AnimationView)b).UpdatePlaying());

        public static readonly BindableProperty AutoPlayProperty =
            BindableProperty.Create("AutoPlay", typeof(bool), typeof(AnimationView), false, propertyChanged: (b, o, n) => ((AnimationView)b).UpdatePlaying());

        public string Animation
        {
            get { return (string)GetValue(AnimationProperty); }
            set { SetValue(AnimationProperty, value); }
        }

        public bool AutoPlay
        {
            get { return (bool)GetValue(AutoPlayProperty); }
            set { SetValue(AutoPlayProperty, value); }
        }

        public bool IsPlaying { get; private set; }

        /// <summary>
        /// Nothing loads or plays here: IsPlaying only reflects AutoPlay with a non-empty
        /// Animation, unlike Lottie's renderer, which plays the file.
        /// </summary>
        void UpdatePlaying()
        {
            IsPlaying = AutoPlay && !string.IsNullOrEmpty(Animation);
        }
    }
}

namespace Lottie.Forms.Droid
{
    public static class AnimationViewRenderer
    {
        public static bool Initialized { get; private set; }

        public static void Init()
        {
            Initialized = true;
        }
    }
}
