/*
 * Loads its XAML layout in the constructor and exposes a settable isMailItem flag; no other logic
 * is defined here.
 */
using System.Windows;
using System.Windows.Controls;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_UploadOutlookAttachmenControl.xaml
    /// </summary>
    public partial class UC_UploadOutlookAttachmenControl : UserControl
    {
        public bool isMailItem { get; set; }

        public UC_UploadOutlookAttachmenControl()
        {
            InitializeComponent();
        }
    }
}
