/*
 * Switches the main window between maximized and normal size. Any state other than maximized,
 * including minimized, goes to maximized, and the command is always executable.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace EasyLineArt.ViewModel.Commands
{
    public sealed class ToggleApplicationSizeCommand : ICommand
    {
        public void Execute(object? parameter)
        {
            Application.Current.MainWindow.WindowState = Application.Current.MainWindow.WindowState == WindowState.Maximized
                ? WindowState.Normal
                : WindowState.Maximized;
        }

        public bool CanExecute(object? parameter)
        {
            return true;
        }

        public event EventHandler? CanExecuteChanged;
    }
}
