/*
 * Code-behind for the subscription settings control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace MinoDor.View.Controls.Settings2 {
    public partial class SubscriptionSettingsControl : UserControl {
        public SubscriptionSettingsControl() {
            InitializeComponent();
        }
    }
}
