/*
 * Signup window tied to its view model by SignupWindow.Attach.
 */
using System.Windows;

namespace DrareTo.Views {
    public partial class CreateMyAccount : Window {
        public CreateMyAccount() {
            InitializeComponent();
            SignupWindow.Attach(this);
        }
    }
}
