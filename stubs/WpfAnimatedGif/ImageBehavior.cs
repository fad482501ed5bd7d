// Stand-in for WpfAnimatedGif (ImageBehavior), which is not served: only the members the desktop
// program calls. The animated source is shown as a still image: its first frame.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WpfAnimatedGif
{
    public static class ImageBehavior
    {
        public static readonly DependencyProperty AnimatedSourceProperty = DependencyProperty.RegisterAttached("AnimatedSource", typeof(ImageSource), typeof(ImageBehavior), new PropertyMetadata(null, (d, e) => ((Image)d).Source = FirstFrame((ImageSource)e.NewValue)));

        public static void SetAnimatedSource(Image obj, ImageSource value)
        {
            obj.SetValue(AnimatedSourceProperty, value);
        }

        private static ImageSource FirstFrame(ImageSource source)
        {
            var frame = source as BitmapFrame;
            if (frame?.Decoder != null && frame.Decoder.Frames.Count > 0)
                return frame.Decoder.Frames[0];
            return source;
        }
    }
}
