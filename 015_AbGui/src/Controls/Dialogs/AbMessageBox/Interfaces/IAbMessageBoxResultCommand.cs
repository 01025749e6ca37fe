using System;
using System.Windows;

namespace AbGui.Controls.Dialogs.AbMessageBox.Interfaces
{
    /// <summary>
    /// Implemented by the DataContext of custom message box content: raising ButtonClicked closes the
    /// message box with the given result.
    /// </summary>
    public interface IAbMessageBoxResultCommand
    {
        event ButtonClicked ButtonClicked;
    }

    public delegate void ButtonClicked(object sender, MessageBoxResultArgs e);

    /// <summary>
    /// The result a message box closes with.
    /// </summary>
    public class MessageBoxResultArgs : EventArgs
    {
        public MessageBoxResultArgs(MessageBoxResult result)
        {
            Result = result;
        }

        public MessageBoxResult Result { get; }
    }
}
