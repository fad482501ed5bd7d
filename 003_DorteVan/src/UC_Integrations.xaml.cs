/*
 * Code-behind for an integrations user control. It loads its XAML layout and keeps the
 * Intergrations object passed to its constructor in a private field.
 */
using DorteVan.Properties;
using DorteVan.WPFWindow;
using SeldaTra;
using Unity;
using System.Web;
using System.Windows;
using System.Windows.Controls;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_Integrations.xaml
    /// </summary>
    public partial class UC_Integrations : UserControl
    {
        Intergrations intergrations = null;
        public UC_Integrations(Intergrations intergrations)
        {
            this.InitializeComponent();
            this.intergrations = intergrations;
        }
    }
}
