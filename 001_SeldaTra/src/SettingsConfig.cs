namespace SeldaTra
{
    /// <summary>
    /// Root of the Office add-in's settings config.
    /// </summary>
    public class SettingsConfig
    {
        public MOCSettings MOCSettings { get; set; } = new MOCSettings();
    }

    /// <summary>
    /// The connection state ("OnLine" or empty) each Office program kept when the network went away.
    /// </summary>
    public class MOCSettings
    {
        public string WordNoNetWorkState { get; set; } = string.Empty;
        public string ExcelNoNetWorkState { get; set; } = string.Empty;
        public string PowerPointNoNetWorkState { get; set; } = string.Empty;
    }
}
