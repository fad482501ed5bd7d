/*
 * Finds this program's entries among the per-user tray icon settings in the registry and sets
 * IsPromoted to 1 on each match. A missing settings key or any error leaves nothing changed except
 * a log line.
 */
using System;
using System.Reflection;
using Microsoft.Win32;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// Keeps the program's tray icon shown in the notification area instead of the overflow,
    /// through the per-user icon settings Windows keeps for each program.
    /// </summary>
    public static class TrayManager
    {
        private const string NOTIFY_ICON_SETTINGS = @"Control Panel\NotifyIconSettings";

        public static void SetAppIconToSystemTray()
        {
            try
            {
                string exePath = Assembly.GetExecutingAssembly().Location;
                using (RegistryKey settings = Registry.CurrentUser.OpenSubKey(NOTIFY_ICON_SETTINGS))
                {
                    if (settings == null)
                    {
                        return;
                    }
                    foreach (string iconID in settings.GetSubKeyNames())
                    {
                        // Opened writable because SetValue below needs write access.
                        using (RegistryKey icon = settings.OpenSubKey(iconID, true))
                        {
                            // Paths are compared ignoring case, since Windows paths are
                            // case-insensitive; every matching entry is promoted, not just the
                            // first.
                            if (icon != null && string.Equals(icon.GetValue("ExecutablePath") as string, exePath, StringComparison.OrdinalIgnoreCase))
                            {
                                icon.SetValue("IsPromoted", 1, RegistryValueKind.DWord);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("TrayManager SetAppIconToSystemTray Ex_::" + ex.Message, LoggingLevel.Error, null, true);
            }
        }
    }
}
