/*
 * Code-behind for a notification view that returns itself as the ICustomNotification user control
 * and raises its Close event, with the button's sender and arguments, when the button is clicked.
 */
using System.Windows;
using System.Windows.Controls;
using AbNotification.Interface;

namespace MinoDor.View.Controls.LicenseNotification {
    /// <summary>
    /// Interaction logic for LicenseNotificationView.xaml
    /// </summary>
    public partial class LicenseNotificationView : UserControl, ICustomNotification {
        public UserControl UserControl { get { return this; } }
        public event System.EventHandler Close;

        public LicenseNotificationView() {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            Close.Invoke(sender, e);
        }
    }
}
