/*
 * Brings the main window back into view from any thread by running on the UI dispatcher. It is
 * always executable and does nothing in the designer or when there is no application or main
 * window.
 */
using AlbeLix.Helpers;
using System;
using System.Windows;
using System.Windows.Input;

namespace MinoDor.ViewModel.Commands
{
    public class ShowApplicationCommand : ICommand
    {
        public void Execute(object parameter)
        {
            if (DebugHelper.IsDesignTime())
            {
                return;
            }

            Application.Current?.Dispatcher?.Invoke(() =>
            {
                if (Application.Current.MainWindow != null)
                {
                    // A minimized window is restored to Normal first, because Show alone would
                    // leave it minimized. Activate then tries to bring it to the foreground.
                    if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                        Application.Current.MainWindow.WindowState = WindowState.Normal;
                    Application.Current.MainWindow.Show();
                    Application.Current.MainWindow.ShowInTaskbar = true;
                    Application.Current.MainWindow.Activate();
                }
            });
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
