/*
 * Code-behind for the chat menu bar: it runs InitializeComponent and holds the MainFrame it is
 * given, and its Loaded handler does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using System.Windows.Media.Effects;
using Hardcodet.Wpf.TaskbarNotification;
using System.Management;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_ChatMenuBar.xaml
    /// </summary>
    public partial class UC_ChatMenuBar : System.Windows.Controls.UserControl
    {

        /// <summary>
        /// Create MainFrame as object 
        /// </summary>
        #region Main Property

        private MainFrame mobjMainFrameControl;
        /// <summary>
        /// Other code sets this to the MainFrame before using it; the control never assigns it
        /// itself.
        /// </summary>
        public MainFrame MainFrameControl
        {
            get { return mobjMainFrameControl; }
            set { mobjMainFrameControl = value; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Function trigger first while UC_ChatMenuBar created
        /// </summary>

        public UC_ChatMenuBar()
        {
          
            // Builds the controls from the XAML.
            InitializeComponent();          
            
           
        }
        #endregion

        #region Page Control Events        

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        #endregion

    }

   

}
