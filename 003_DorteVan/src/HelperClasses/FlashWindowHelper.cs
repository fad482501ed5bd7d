using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace DorteVan.HelperClasses
{
    /// <summary>
    /// Flashes the taskbar button of the main window until the window comes to the front.
    /// </summary>
    public class FlashWindowHelper
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct FLASHWINFO
        {
            public uint cbSize;
            public IntPtr hwnd;
            public uint dwFlags;
            public uint uCount;
            public uint dwTimeout;
        }

        [DllImport("user32.dll")]
        private static extern bool FlashWindowEx(ref FLASHWINFO pwfi);

        // FLASHW_ALL | FLASHW_TIMERNOFG
        private const uint FLASH_UNTIL_FOREGROUND = 3 | 12;

        private readonly Application mobjApplication;
        private readonly Window mobjWindow;

        public FlashWindowHelper(Application pobjApplication, Window pobjWindow)
        {
            mobjApplication = pobjApplication;
            mobjWindow = pobjWindow;
        }

        public void FlashApplicationWindow()
        {
            mobjApplication.Dispatcher.Invoke(new Action(() =>
            {
                FLASHWINFO lobjInfo = new FLASHWINFO { hwnd = new WindowInteropHelper(mobjWindow).Handle, dwFlags = FLASH_UNTIL_FOREGROUND, uCount = uint.MaxValue };
                lobjInfo.cbSize = (uint)Marshal.SizeOf(lobjInfo);
                FlashWindowEx(ref lobjInfo);
            }));
        }
    }
}
