/*
 * Code-behind for the support settings control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace MinoDor.View.Controls.Settings2 {
    public partial class SupportSettingsControl : UserControl {
        public SupportSettingsControl() {
            InitializeComponent();
        }
    }
}
