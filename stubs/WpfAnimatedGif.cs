// Stand-in for WpfAnimatedGif, which no registry here serves: the image is shown as a still
// picture (its first frame); the repeat behaviour is kept but nothing is animated.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace WpfAnimatedGif
{
    public static class ImageBehavior
    {
        public static readonly DependencyProperty RepeatBehaviorProperty = DependencyProperty.RegisterAttached(
            "RepeatBehavior", typeof(RepeatBehavior), typeof(ImageBehavior), new PropertyMetadata(default(RepeatBehavior)));

        public static void SetAnimatedSource(Image image, ImageSource source)
        {
            image.Source = source;
        }

        public static void SetRepeatBehavior(Image image, RepeatBehavior repeatBehavior)
        {
            image.SetValue(RepeatBehaviorProperty, repeatBehavior);
        }
    }
}
