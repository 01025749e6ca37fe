/*
 * Code-behind for the language settings control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace MinoDor.View.Controls.Settings2 {
    public partial class LanguageSettingsControl : UserControl {
        public LanguageSettingsControl() {
            InitializeComponent();
        }
    }
}
