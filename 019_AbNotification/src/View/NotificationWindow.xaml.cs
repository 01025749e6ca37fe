using System.Windows;

namespace AbNotification.View
{
    /// <summary>
    /// Holds the shown notifications, one below the other, in the bottom right corner of the work area.
    /// </summary>
    public partial class NotificationWindow : Window
    {
        public NotificationWindow()
        {
            InitializeComponent();
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Left = SystemParameters.WorkArea.Right - ActualWidth;
            Top = SystemParameters.WorkArea.Bottom - ActualHeight;
        }
    }
}
