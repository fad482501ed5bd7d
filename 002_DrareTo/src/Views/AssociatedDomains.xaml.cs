/*
 * Signup step window whose closing is wired through SignupWindow.Attach.
 */
using System.Windows;

namespace DrareTo.Views {
    public partial class AssociatedDomains : Window {
        public AssociatedDomains() {
            InitializeComponent();
            SignupWindow.Attach(this);
        }
    }
}
