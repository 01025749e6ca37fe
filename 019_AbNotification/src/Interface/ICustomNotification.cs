using System;
using System.Windows.Controls;

namespace AbNotification.Interface
{
    /// <summary>
    /// A notification: the control to show and the event that asks to take it away.
    /// </summary>
    public interface ICustomNotification
    {
        UserControl UserControl { get; }

        event EventHandler Close;
    }
}
