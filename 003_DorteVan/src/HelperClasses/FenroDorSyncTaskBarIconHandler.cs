using Hardcodet.Wpf.TaskbarNotification;

namespace DorteVan.HelperClasses
{
    /// <summary>
    /// Holds the sync engine's own tray icon; its users check it for null.
    /// </summary>
    public class FenroDorSyncTaskBarIconHandler
    {
        public TaskbarIcon MyNotifyIconSync;
    }
}
