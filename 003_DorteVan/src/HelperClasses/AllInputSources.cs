using System;
using System.Runtime.InteropServices;

namespace DorteVan.HelperClasses
{
    /// <summary>
    /// The time of the user's last keyboard or mouse input on this session, from any window.
    /// </summary>
    public class AllInputSources
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct LASTINPUTINFO
        {
            public uint cbSize;
            public uint dwTime;
        }

        [DllImport("user32.dll")]
        private static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

        public DateTime GetLastInputTime()
        {
            LASTINPUTINFO info = new LASTINPUTINFO();
            info.cbSize = (uint)Marshal.SizeOf(info);
            if (!GetLastInputInfo(ref info))
            {
                return DateTime.Now;
            }
            // Both tick counts wrap together, so the unsigned difference stays right.
            uint idleMilliseconds = unchecked((uint)Environment.TickCount - info.dwTime);
            return DateTime.Now.AddMilliseconds(-idleMilliseconds);
        }
    }
}
