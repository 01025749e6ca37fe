/*
 * Code-behind for the update settings control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace MinoDor.View.Controls.Settings2 {
    public partial class UpdateSettingsControl : UserControl {
        public UpdateSettingsControl() {
            InitializeComponent();
        }
    }
}
