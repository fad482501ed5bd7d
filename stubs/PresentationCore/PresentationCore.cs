// Stand-in for WPF's renderer core (PresentationCore) under Mono, which has none: the members the
// add-in calls, holding their values; nothing is drawn. The tests load it; Windows uses the real one.
using System;

[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public enum Visibility { Visible, Hidden, Collapsed }

    public class UIElement
    {
        public Visibility Visibility { get; set; }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
}

namespace System.Windows.Media
{
    public abstract class ImageSource
    {
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapSource : System.Windows.Media.ImageSource
    {
        public IntPtr Icon { get; internal set; }
    }

    public class BitmapSizeOptions
    {
        public static BitmapSizeOptions FromEmptyOptions()
        {
            return new BitmapSizeOptions();
        }
    }
}

namespace System.Windows.Interop
{
    public static class Imaging
    {
        public static System.Windows.Media.Imaging.BitmapSource CreateBitmapSourceFromHIcon(IntPtr icon, Int32Rect sourceRect, System.Windows.Media.Imaging.BitmapSizeOptions sizeOptions)
        {
            return new System.Windows.Media.Imaging.BitmapSource { Icon = icon };
        }
    }
}
