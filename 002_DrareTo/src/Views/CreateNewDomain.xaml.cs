/*
 * Signup window; SignupWindow.Attach closes it and reports its close.
 */
using System.Windows;

namespace DrareTo.Views {
    public partial class CreateNewDomain : Window {
        public CreateNewDomain() {
            InitializeComponent();
            SignupWindow.Attach(this);
        }
    }
}
