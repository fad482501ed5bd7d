/*
 * Signup login window attached like the others, also copying the typed password.
 */
using System.Windows;
using System.Windows.Controls;
using DrareTo.ViewModel;

namespace DrareTo.Views {
    public partial class Login : Window {
        public Login() {
            InitializeComponent();
            SignupWindow.Attach(this);
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e) {
            if (DataContext is LoginViewModel viewModel) {
                // PasswordBox.Password cannot be data-bound, so each change is copied into the
                // view model.
                viewModel.Password = ((PasswordBox)sender).Password;
            }
        }
    }
}
