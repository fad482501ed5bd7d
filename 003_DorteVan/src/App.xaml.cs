using System.Windows;
using System.Windows.Media;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// The desktop program. MainWindow (StartupUri in App.xaml) is its first window and sets
    /// mMainWindow in its constructor.
    /// </summary>
    public partial class App : Application
    {
        public MainWindow mMainWindow;

        /// <summary>
        /// "profilePlaceHolderGridColor" + Helper.getSumOfDigits(id) (0 to 9) is the same palette
        /// as Helper.ProfilePlaceHolderGridColor, so a person's placeholder has one colour everywhere.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            for (int i = 0; i < Helper.ProfilePlaceHolderGridColor.Length; i++)
                Resources["profilePlaceHolderGridColor" + i] = new BrushConverter().ConvertFromString(Helper.ProfilePlaceHolderGridColor[i]);
            base.OnStartup(e);
        }
    }
}
