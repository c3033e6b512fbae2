/*
 * Drives the main window's background transitions. The next and image-back methods find the main
 * window's content control and look up two named background borders and their scale transforms.
 * They then set which border lies on top and start a CenterX animation and an opacity fade on each
 * border through BackGroundAnimation, which builds each DoubleAnimation with the small factory
 * methods. BackGroundPrevTransition only switches the content template; the background animation
 * for going back is started by BackGroundImagePrevTransition.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using keymanagerV2win_ver2.Views;

namespace keymanagerV2win_ver2.Modules
{
    public class BackGroundTransition
    {
        /// <summary>
        /// MainWindow 背景 次へ
        /// </summary>
        public void BackGroundNextTransition()
        {
            // Takes the first open MainWindow; if none is open, FirstOrDefault yields null and the
            // following member access throws.
            var contentControl = (ContentControl)Application.Current.Windows.OfType<MainWindow>().FirstOrDefault(w => w is MainWindow).MainWindowContentControl.FindName("MainWindowContentControl");
            // The template is switched before the named borders and transforms below are looked
            // up; a missing resource makes TryFindResource return null, which the cast passes
            // through.
            contentControl.ContentTemplate = (DataTemplate)contentControl.TryFindResource("NextSlideTransition");

            var topBorder = (Border)contentControl.FindName("topBackgroundImageBorder");
            var topScaleTransform = (ScaleTransform)contentControl.FindName("topBackgroundImageBrushScaleTransform");

            var workingBorder = (Border)contentControl.FindName("workingBackgroundImageBorder");
            var workingScaleTransform = (ScaleTransform)contentControl.FindName("workingBackgroundImageBrushScaleTransform");

            // The working border gets the higher z-index, so the incoming image is drawn above the
            // outgoing one while both animate.
            Panel.SetZIndex(topBorder, 1);
            Panel.SetZIndex(workingBorder, 2);

            // The outgoing top image moves CenterX from 440 to -840 and fades from 1 to 0 in half
            // of 0.25 s, that is 0.125 s. It is gone before the incoming image ends its full 0.25
            // s fade-in with CenterX from 140 to 440.
            BackGroundAnimation(topScaleTransform, topBorder, 440, -840, false, 0.25);
            BackGroundAnimation(workingScaleTransform, workingBorder, 140, 440, true, 0.25);

        }

        /// <summary>
        /// MainWindow 背景 戻る
        /// </summary>
        public void BackGroundPrevTransition()
        {
            var contentControl = (ContentControl)Application.Current.Windows.OfType<MainWindow>().FirstOrDefault(w => w is MainWindow).MainWindowContentControl.FindName("MainWindowContentControl");
            contentControl.ContentTemplate = (DataTemplate)contentControl.TryFindResource("PrevSlideTransition");
        }

        /// <summary>
        /// MainWindow 背景 戻る
        /// </summary>
        public void BackGroundImagePrevTransition()
        {
            var contentControl = (ContentControl)Application.Current.Windows.OfType<MainWindow>().FirstOrDefault(w => w is MainWindow).MainWindowContentControl.FindName("MainWindowContentControl");

            var topBorder = (Border)contentControl.FindName("topBackgroundImageBorder");
            var topScaleTransform = (ScaleTransform)contentControl.FindName("topBackgroundImageBrushScaleTransform");

            var workingBorder = (Border)contentControl.FindName("workingBackgroundImageBorder");
            var workingScaleTransform = (ScaleTransform)contentControl.FindName("workingBackgroundImageBrushScaleTransform");

            // Reverses the layering of the next transition, so the top image returns above the
            // working one.
            Panel.SetZIndex(topBorder, 2);
            Panel.SetZIndex(workingBorder, 1);

            // Uses the same numbers as the next transition with the roles swapped: the top image
            // fades in and the working image slides out and fades in half the time.
            BackGroundAnimation(topScaleTransform, topBorder, 140, 440, true, 0.25);
            BackGroundAnimation(workingScaleTransform, workingBorder, 440, -840, false, 0.25);

        }

        /// <summary>
        /// DoubleAnimation For ScaleX
        /// </summary>
        /// <param name="scaleTransform"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="time"></param>
        private DoubleAnimation ScaleXAnimation(ScaleTransform scaleTransform, double from, double to, double time)
        {
            var animation = new DoubleAnimation();
            Storyboard.SetTarget(animation, scaleTransform);
            Storyboard.SetTargetProperty(animation, new PropertyPath("Transform.(ScaleTransform.ScaleX)"));
            animation.From = from;
            animation.To = to;
            // time is in seconds, so 0.25 gives a quarter-second animation.
            animation.Duration = TimeSpan.FromSeconds(time);
            return animation;
        }

        /// <summary>
        /// DoubleAnimation For ScaleY
        /// </summary>
        /// <param name="scaleTransform"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="time"></param>
        private DoubleAnimation ScaleYAnimation(ScaleTransform scaleTransform, double from, double to, double time)
        {
            var animation = new DoubleAnimation();
            Storyboard.SetTarget(animation, scaleTransform);
            Storyboard.SetTargetProperty(animation, new PropertyPath("Transform.(ScaleTransform.ScaleY)"));
            animation.From = from;
            animation.To = to;
            animation.Duration = TimeSpan.FromSeconds(time);
            return animation;
        }

        /// <summary>
        /// フェードアニメーション
        /// </summary>
        /// <param name="scaleTransform"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="time"></param>
        private DoubleAnimation FadeAnimation(ScaleTransform scaleTransform, double from, double to, double time)
        {
            var animation = new DoubleAnimation();
            Storyboard.SetTarget(animation, scaleTransform);
            // The storyboard target and path are recorded here, but BackGroundAnimation starts
            // this animation on the border with BeginAnimation, which takes the animated property
            // directly.
            Storyboard.SetTargetProperty(animation, new PropertyPath(UIElement.OpacityProperty));
            animation.From = from;
            animation.To = to;
            animation.Duration = TimeSpan.FromSeconds(time);
            return animation;
        }

        /// <summary>
        /// スライドアニメーション
        /// </summary>
        /// <param name="scaleTransform"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="time"></param>
        private DoubleAnimation SlideAnimation(ScaleTransform scaleTransform, double from, double to, double time)
        {
            var animation = new DoubleAnimation();
            Storyboard.SetTarget(animation, scaleTransform);
            // Animates the transform's CenterX, the horizontal origin that the scaling is applied
            // around.
            Storyboard.SetTargetProperty(animation, new PropertyPath("Transform.(ScaleTransform.CenterX)"));
            animation.From = from;
            animation.To = to;
            animation.Duration = TimeSpan.FromSeconds(time);
            return animation;
        }

        /// <summary>
        /// 背景 アニメーション
        /// </summary>
        /// <param name="scaleTransform"></param>
        /// <param name="border"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="isFadein"></param>
        /// <param name="time"></param>
        private void BackGroundAnimation(ScaleTransform scaleTransform, Border border, double from, double to, bool isFadein, double time)
        {
            DoubleAnimation slideAnimation = SlideAnimation(scaleTransform, from, to, time);
            DoubleAnimation fadeAnimation;

            // Fading in runs for the full time from 0 to 1, and fading out runs for half the time
            // from 1 to 0.
            if (isFadein)
            {
                fadeAnimation = FadeAnimation(scaleTransform, 0d, 1d, time);
            }
            else
            {
                fadeAnimation = FadeAnimation(scaleTransform, 1d, 0d, time / 2);
            }

            // Because From is set, each call starts again from the given value and replaces any
            // animation already running on that property.
            scaleTransform.BeginAnimation(ScaleTransform.CenterXProperty, slideAnimation);
            border.BeginAnimation(UIElement.OpacityProperty, fadeAnimation);
        }
    }
}
