/*
 * Code-behind for the version information settings control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace MinoDor.View.Controls.Settings2 {
    public partial class VersionInformationSettingsControl : UserControl {
        public VersionInformationSettingsControl() {
            InitializeComponent();
        }
    }
}
