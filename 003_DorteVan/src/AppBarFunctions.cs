/*
 * SetAppBar registers a window with the shell the first time it docks and records its bounds in a
 * shared dictionary. Later dock calls reuse that registration, and an undock call removes it and
 * restores the recorded bounds. Positions pass between WPF units and device pixels through the
 * window's composition transform.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace DorteVan
{
    /// <summary>Screen edges a window can be docked to as an application bar.</summary>
    public enum ABEdge
    {
        /// <summary>
        /// Not a shell value; it only signals undocking to SetAppBar.
        /// </summary>
        ABE_NONE = -1,
        /// <summary>
        /// Matches the shell's ABE_RIGHT code, which is passed on as uEdge.
        /// </summary>
        ABE_RIGHT = 2
    }

    /// <summary>
    /// Docks a window as a Windows application bar: the shell reserves a strip of the screen's
    /// edge as wide as the window, and the window fills it. ABE_NONE undocks and puts the window
    /// back where it was.
    /// </summary>
    public static class AppBarFunctions
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct RECT { public int left, top, right, bottom; }

        /// <summary>
        /// Field order and sequential layout must follow the native structure that SHAppBarMessage
        /// reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct APPBARDATA
        {
            public int cbSize;
            public IntPtr hWnd;
            public int uCallbackMessage;
            public int uEdge;
            public RECT rc;
            public IntPtr lParam;
        }

        private const int ABM_NEW = 0, ABM_REMOVE = 1, ABM_QUERYPOS = 2, ABM_SETPOS = 3;

        [DllImport("shell32.dll")]
        private static extern IntPtr SHAppBarMessage(int dwMessage, ref APPBARDATA pData);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int RegisterWindowMessage(string msg);

        /// <summary>
        /// Bounds before docking, keyed by window; a window is present only while it is registered
        /// as an app bar.
        /// </summary>
        private static readonly Dictionary<Window, Rect> mobjDocked = new Dictionary<Window, Rect>();

        public static void SetAppBar(Window pobjWindow, ABEdge pobjEdge)
        {
            // cbSize must hold the structure's size for the shell to accept it.
            APPBARDATA data = new APPBARDATA { cbSize = Marshal.SizeOf(typeof(APPBARDATA)), hWnd = new WindowInteropHelper(pobjWindow).Handle };
            if (pobjEdge == ABEdge.ABE_NONE)
            {
                Rect restore;
                // Undocking a window that was never docked does nothing.
                if (!mobjDocked.TryGetValue(pobjWindow, out restore))
                    return;
                SHAppBarMessage(ABM_REMOVE, ref data);
                mobjDocked.Remove(pobjWindow);
                pobjWindow.Left = restore.Left;
                pobjWindow.Top = restore.Top;
                pobjWindow.Width = restore.Width;
                pobjWindow.Height = restore.Height;
                return;
            }
            // Docking again keeps the first registration and the bounds saved then.
            if (!mobjDocked.ContainsKey(pobjWindow))
            {
                data.uCallbackMessage = RegisterWindowMessage("OfficeChatAppBarMessage");
                SHAppBarMessage(ABM_NEW, ref data);
                mobjDocked[pobjWindow] = new Rect(pobjWindow.Left, pobjWindow.Top, pobjWindow.ActualWidth, pobjWindow.ActualHeight);
            }
            // M11 and M22 scale WPF units to pixels: 1.5 at 150% scaling.
            Matrix toDevice = PresentationSource.FromVisual(pobjWindow).CompositionTarget.TransformToDevice;
            int width = (int)(pobjWindow.ActualWidth * toDevice.M11);
            data.uEdge = (int)pobjEdge;
            // Example at 1.5: a 300-unit window is 450 pixels wide, and a 1280-unit screen is 1920
            // pixels, so the strip runs from 1470 to 1920.
            data.rc = new RECT { left = (int)(SystemParameters.PrimaryScreenWidth * toDevice.M11) - width, top = 0, right = (int)(SystemParameters.PrimaryScreenWidth * toDevice.M11), bottom = (int)(SystemParameters.PrimaryScreenHeight * toDevice.M22) };
            // The shell may move the proposed rectangle; the left edge is then reset from the
            // returned right edge so the width is kept.
            SHAppBarMessage(ABM_QUERYPOS, ref data);
            data.rc.left = data.rc.right - width;
            SHAppBarMessage(ABM_SETPOS, ref data);
            // Pixels are converted back to units: 1470 / 1.5 puts Left at 980.
            pobjWindow.Left = data.rc.left / toDevice.M11;
            pobjWindow.Top = data.rc.top / toDevice.M22;
            pobjWindow.Width = width / toDevice.M11;
            pobjWindow.Height = (data.rc.bottom - data.rc.top) / toDevice.M22;
        }
    }
}
