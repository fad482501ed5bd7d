// Stand-in for the tray-icon library (Hardcodet.Wpf.TaskbarNotification), which is not served:
// only the members the desktop program calls. The icon lives in the Windows shell's tray, through
// a WinForms NotifyIcon; a custom balloon is shown in a WPF popup.
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://www.hardcodet.net/taskbar", "Hardcodet.Wpf.TaskbarNotification")]

namespace Hardcodet.Wpf.TaskbarNotification
{
    /// <summary>
    /// Tray icon built on a WinForms NotifyIcon: the icon's mouse events are raised again as WPF
    /// routed events, and a right-button release opens the ContextMenu at the mouse. A custom
    /// balloon is a Popup opened at the work area's bottom-right corner. It closes through
    /// CloseBalloon, either directly or from the DispatcherTimer that ShowCustomBalloon or
    /// RestartBalloonCloseTimer starts.
    /// </summary>
    public enum BalloonIcon { None, Info, Warning, Error }

    public class TaskbarIcon : FrameworkElement, IDisposable
    {
        public static readonly RoutedEvent TrayLeftMouseDownEvent = EventManager.RegisterRoutedEvent("TrayLeftMouseDown", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TaskbarIcon));
        public static readonly RoutedEvent TrayMouseDoubleClickEvent = EventManager.RegisterRoutedEvent("TrayMouseDoubleClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TaskbarIcon));
        public static readonly RoutedEvent TrayMouseMoveEvent = EventManager.RegisterRoutedEvent("TrayMouseMove", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TaskbarIcon));
        public static readonly RoutedEvent BalloonShowingEvent = EventManager.RegisterRoutedEvent("BalloonShowing", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TaskbarIcon));
        public static readonly RoutedEvent BalloonClosingEvent = EventManager.RegisterRoutedEvent("BalloonClosing", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TaskbarIcon));
        public static readonly DependencyProperty ParentTaskbarIconProperty = DependencyProperty.RegisterAttached("ParentTaskbarIcon", typeof(TaskbarIcon), typeof(TaskbarIcon), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        private System.Windows.Forms.NotifyIcon notifyIcon;
        private System.Windows.Threading.DispatcherTimer balloonCloseTimer;

        public TaskbarIcon()
        {
            Visibility = Visibility.Collapsed;
            notifyIcon = new System.Windows.Forms.NotifyIcon();
            notifyIcon.MouseDown += (s, e) => { if (e.Button == System.Windows.Forms.MouseButtons.Left) RaiseEvent(new RoutedEventArgs(TrayLeftMouseDownEvent)); };
            notifyIcon.MouseDoubleClick += (s, e) => RaiseEvent(new RoutedEventArgs(TrayMouseDoubleClickEvent));
            notifyIcon.MouseMove += (s, e) => RaiseEvent(new RoutedEventArgs(TrayMouseMoveEvent));
            notifyIcon.MouseUp += (s, e) =>
            {
                if (e.Button == System.Windows.Forms.MouseButtons.Right && ContextMenu != null)
                {
                    ContextMenu.Placement = PlacementMode.MousePoint;
                    ContextMenu.IsOpen = true;
                }
            };
        }

        public event RoutedEventHandler TrayLeftMouseDown { add { AddHandler(TrayLeftMouseDownEvent, value); } remove { RemoveHandler(TrayLeftMouseDownEvent, value); } }
        public event RoutedEventHandler TrayMouseDoubleClick { add { AddHandler(TrayMouseDoubleClickEvent, value); } remove { RemoveHandler(TrayMouseDoubleClickEvent, value); } }
        public event RoutedEventHandler TrayMouseMove { add { AddHandler(TrayMouseMoveEvent, value); } remove { RemoveHandler(TrayMouseMoveEvent, value); } }

        public Icon Icon
        {
            get { return notifyIcon.Icon; }
            // The tray icon shows exactly while an Icon is set, although the constructor leaves
            // the element Collapsed; in Hardcodet, a TaskbarIcon whose Visibility is not Visible
            // takes its icon out of the tray.
            set { notifyIcon.Icon = value; notifyIcon.Visible = value != null; }
        }

        public string ToolTipText
        {
            get { return notifyIcon.Text; }
            set { notifyIcon.Text = value == null || value.Length < 64 ? value : value.Substring(0, 63); }
        }

        public Popup CustomBalloon { get; private set; }

        public void ShowBalloonTip(string title, string message, BalloonIcon symbol)
        {
            notifyIcon.ShowBalloonTip(5000, title, message, (System.Windows.Forms.ToolTipIcon)symbol);
        }

        public void ShowCustomBalloon(UIElement balloon, PopupAnimation animation, int? timeout)
        {
            CloseBalloon();
            balloon.SetValue(ParentTaskbarIconProperty, this);
            CustomBalloon = new Popup { Child = balloon, PopupAnimation = animation, Placement = PlacementMode.AbsolutePoint, AllowsTransparency = true, StaysOpen = true };
            Rect area = SystemParameters.WorkArea;
            balloon.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
            CustomBalloon.HorizontalOffset = area.Right - balloon.DesiredSize.Width;
            CustomBalloon.VerticalOffset = area.Bottom - balloon.DesiredSize.Height;
            CustomBalloon.IsOpen = true;
            balloon.RaiseEvent(new RoutedEventArgs(BalloonShowingEvent, this));
            if (timeout.HasValue)
                RestartBalloonCloseTimer(timeout.Value);
        }

        public void ResetBalloonCloseTimer()
        {
            balloonCloseTimer?.Stop();
        }

        public void RestartBalloonCloseTimer(int timeout)
        {
            ResetBalloonCloseTimer();
            if (CustomBalloon == null)
                return;
            balloonCloseTimer = new System.Windows.Threading.DispatcherTimer { Interval = TimeSpan.FromMilliseconds(timeout) };
            balloonCloseTimer.Tick += (s, e) => CloseBalloon();
            balloonCloseTimer.Start();
        }

        public void CloseBalloon()
        {
            ResetBalloonCloseTimer();
            if (CustomBalloon == null)
                return;
            UIElement child = CustomBalloon.Child;
            child?.RaiseEvent(new RoutedEventArgs(BalloonClosingEvent, this));
            CustomBalloon.IsOpen = false;
            CustomBalloon.Child = null;
            CustomBalloon = null;
        }

        public static void AddBalloonClosingHandler(DependencyObject element, RoutedEventHandler handler)
        {
            (element as UIElement)?.AddHandler(BalloonClosingEvent, handler);
        }

        public static TaskbarIcon GetParentTaskbarIcon(DependencyObject element)
        {
            return (TaskbarIcon)element.GetValue(ParentTaskbarIconProperty);
        }

        public void Dispose()
        {
            CloseBalloon();
            notifyIcon.Visible = false;
            notifyIcon.Dispose();
        }
    }
}
