/*
 * Code-behind for a status bar user control that has no logic of its own. Its constructor only
 * loads the layout defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using SeldaTra;
namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_Fileuploadstatusbar_officeplugin.xaml
    /// </summary>
    public partial class UC_Fileuploadstatusbar_officeplugin : UserControl
    {
        public UC_Fileuploadstatusbar_officeplugin()
        {
            InitializeComponent();
        }
    }
}
