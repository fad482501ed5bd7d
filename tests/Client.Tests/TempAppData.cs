using System;
using System.IO;
using SeldaTra;

namespace Client.Tests
{
    /// <summary>
    /// Points the application-data folder (XDG_CONFIG_HOME under Mono) and the download
    /// location at a fresh temporary folder, so no test touches the user's profile.
    /// </summary>
    public sealed class TempAppData : IDisposable
    {
        private static readonly object LOCK = new object();
        public string Root { get; } = Path.Combine(Path.GetTempPath(), "client-tests-" + Guid.NewGuid().ToString("N"));

        public TempAppData()
        {
            System.Threading.Monitor.Enter(LOCK);
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Root);
            Environment.SetEnvironmentVariable("APPDATA", Root);
            Constants.STR_DEFAULT_DOWNLOAD_LOCATION = Path.Combine(Root, "Downloads");
        }

        public void Dispose()
        {
            try { Directory.Delete(Root, true); } catch { }
            System.Threading.Monitor.Exit(LOCK);
        }
    }
}
