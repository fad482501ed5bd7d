/*
 * Signup step window hooked to its view model via SignupWindow.Attach.
 */
using System.Windows;

namespace DrareTo.Views {
    public partial class EmailSignUp : Window {
        public EmailSignUp() {
            InitializeComponent();
            SignupWindow.Attach(this);
        }
    }
}
