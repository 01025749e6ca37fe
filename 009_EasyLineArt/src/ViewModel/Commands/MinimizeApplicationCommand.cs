/*
 * Minimizes the main window and disables itself while that window is already minimized. The main
 * window may not exist when the command is built, so the command waits for the first application
 * activation. It then subscribes to the window's StateChanged event and raises CanExecuteChanged
 * on every state change. Bound buttons therefore re-query CanExecute after a minimize and after a
 * restore.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace EasyLineArt.ViewModel.Commands
{
    public sealed class MinimizeApplicationCommand : ICommand
    {
        public event EventHandler? CanExecuteChanged;

        public MinimizeApplicationCommand()
        {
            // Without a running application nothing is hooked, and CanExecute then reports false.
            if (Application.Current != null)
            {
                Application.Current.Activated += OnApplicationActivated;
            }
        }

        private void OnApplicationActivated(object? sender, EventArgs e)
        {
            //hack to bypass that restore button is not updated from minimized to full width
            Application.Current.Activated -= OnApplicationActivated;
            var window = Application.Current.MainWindow;
            if (window != null)
            {
                // The handler is attached once, because the activation handler removes itself
                // above.
                window.StateChanged += (s, e2) => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool CanExecute(object? parameter)
        {
            var window = Application.Current?.MainWindow;
            // False while there is no main window, so the command stays disabled until a window
            // exists.
            return window != null && window.WindowState != WindowState.Minimized;
        }

        public void Execute(object? parameter)
        {
            var window = Application.Current?.MainWindow;
            if (window != null)
            {
                window.WindowState = WindowState.Minimized;
            }
        }
    }
}
