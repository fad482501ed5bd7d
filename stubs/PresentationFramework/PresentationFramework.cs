// Stand-in for WPF's windows and controls (PresentationFramework) under Mono, which has none: the
// members the add-in calls, holding their values; a dialog shows nothing and returns its result, a
// message box writes its text to the console. The desktop program's frame and main window load with
// the control types their fields name (no members). The tests load it; Windows uses the real one.
using System;
using System.ComponentModel;

[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public enum MessageBoxButton { OK }
    public enum MessageBoxImage { None, Asterisk = 64 }
    public enum MessageBoxResult { None, OK }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            Console.WriteLine(messageBoxText);
            return MessageBoxResult.OK;
        }

        public static MessageBoxResult Show(string messageBoxText, string caption)
        {
            Console.WriteLine(caption + ": " + messageBoxText);
            return MessageBoxResult.OK;
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return Show(messageBoxText, caption);
        }
    }

    public class Application
    {
        /// <summary>No markup is loaded: the named elements stay unset.</summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
        }
    }

    public class FrameworkElement : UIElement
    {
        public event RoutedEventHandler Loaded;
    }

    public class Window : FrameworkElement
    {
        public string Title { get; set; }
        public bool ShowInTaskbar { get; set; }
        public bool? DialogResult { get; set; }
        public event CancelEventHandler Closing;

        public bool? ShowDialog()
        {
            return DialogResult;
        }

        public void Close()
        {
            Closing?.Invoke(this, new CancelEventArgs());
        }
    }
}

namespace System.Windows.Controls
{
    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class StackPanel : FrameworkElement
    {
    }

    public class Image : FrameworkElement
    {
        public System.Windows.Media.ImageSource Source { get; set; }
    }

    public class ProgressBar : Primitives.RangeBase
    {
    }

    public class Button : Primitives.ButtonBase
    {
    }

    public class UserControl : FrameworkElement
    {
    }

    public class Label : FrameworkElement
    {
    }

    public class Grid : FrameworkElement
    {
    }

    public class Border : FrameworkElement
    {
    }

    public class MenuItem : FrameworkElement
    {
    }

    public class Separator : FrameworkElement
    {
    }

    public class ListView : FrameworkElement
    {
    }
}

namespace System.Windows.Controls.Primitives
{
    public class RangeBase : FrameworkElement
    {
        public double Maximum { get; set; }
        public double Value { get; set; }
    }

    public class ButtonBase : FrameworkElement
    {
        public event RoutedEventHandler Click;
    }

    public class Popup : FrameworkElement
    {
    }
}

namespace System.Windows.Documents
{
    public class Run
    {
    }

    public class Hyperlink
    {
    }
}

namespace System.Windows.Markup
{
    public interface IStyleConnector
    {
    }
}
