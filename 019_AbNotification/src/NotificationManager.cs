/*
 * Lazily creates one NotificationWindow and stacks each notification's control in its panel. When
 * the last notification closes, the window is hidden rather than closed, so it can be shown again.
 */
using System;
using AbNotification.Interface;
using AbNotification.View;

namespace AbNotification
{
    /// <summary>
    /// Shows notifications in one host window and takes each away when it raises <see cref="ICustomNotification.Close"/>.
    /// </summary>
    public class NotificationManager
    {
        private NotificationWindow _window;

        public void AddNotification(ICustomNotification notification)
        {
            if (_window == null) _window = new NotificationWindow();

            EventHandler onClose = null;
            onClose = (sender, e) =>
            {
                // The handler removes itself, so a repeated Close event does nothing.
                notification.Close -= onClose;
                _window.NotificationPanel.Children.Remove(notification.UserControl);
                if (_window.NotificationPanel.Children.Count == 0) _window.Hide();
            };
            notification.Close += onClose;

            _window.NotificationPanel.Children.Add(notification.UserControl);
            _window.Show();
        }
    }
}
