using System.Windows.Controls;

namespace MinoDor.View.Controls.LicenseScreen {
    /// <summary>
    /// Interaction logic for LicenseScreen.xaml
    /// </summary>
    public partial class LicenseScreen : UserControl {
        public LicenseScreen() {
            InitializeComponent();
        }
    }
}
