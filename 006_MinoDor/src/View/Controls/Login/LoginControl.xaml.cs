/*
 * Code-behind for the login control, excluded from code coverage; it only loads its XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace MinoDor.View.Controls.Login {
    [ExcludeFromCodeCoverage]
    public partial class LoginControl : UserControl {
        public LoginControl() {
            InitializeComponent();
        }
    }
}
