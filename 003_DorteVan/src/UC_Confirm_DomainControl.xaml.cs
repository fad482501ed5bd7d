/*
 * Confirmation control that holds its generated UI and a settable Members string.
 */
using System.Windows;
using System.Windows.Controls;

namespace DorteVan
{
    public partial class UC_Confirm_DomainControl : UserControl
    {
        public UC_Confirm_DomainControl()
        {
            InitializeComponent();             
        }

        public string Members { get; set; }
    }
}
