/*
 * Closes the application's main window when one exists, and reports itself as always executable,
 * so a bound button is never disabled.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace EasyLineArt.ViewModel.Commands
{
    public sealed class CloseApplicationCommand : ICommand
    {
        public event EventHandler? CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // With no main window the call does nothing instead of throwing.
            Application.Current.MainWindow?.Close();
        }
    }
}
