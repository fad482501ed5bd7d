/*
 * Exposes the tray icons as properties that all return the same Icon, built from an empty 16x16
 * bitmap on first access and cached in blankIcon.
 */
using System.Drawing;

namespace DorteVan.Properties
{
    /// <summary>
    /// The program's tray icons. Each is a blank 16x16 placeholder built in code.
    /// </summary>
    internal static class Resources
    {
        private static Icon blankIcon;

        private static Icon BlankIcon
        {
            // Later reads return the cached instance, so any two of these properties are the same
            // object.
            get { return blankIcon ?? (blankIcon = Icon.FromHandle(new Bitmap(16, 16).GetHicon())); }
        }

        internal static Icon FenroDor { get { return BlankIcon; } }
        internal static Icon FenroDor_Offline { get { return BlankIcon; } }
        internal static Icon FenroDor_SYNC_tray { get { return BlankIcon; } }
        internal static Icon FenroDor_tray_Error { get { return BlankIcon; } }
        internal static Icon FenroDor_tray_Paused { get { return BlankIcon; } }
        internal static Icon FenroDor_tray_Problem { get { return BlankIcon; } }
        internal static Icon sync4 { get { return BlankIcon; } }
        internal static Icon sync5 { get { return BlankIcon; } }
        internal static Icon sync6_done { get { return BlankIcon; } }
    }
}
