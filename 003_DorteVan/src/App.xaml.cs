using System.Windows;

namespace DorteVan
{
    /// <summary>
    /// The desktop program. MainWindow (StartupUri in App.xaml) is its first window and sets
    /// mMainWindow in its constructor.
    /// </summary>
    public partial class App : Application
    {
        public MainWindow mMainWindow;
    }
}
