/*
 * An ICommand that opens a URL given as a string or Uri through InternetHelper.OpenUrl.
 */
using System;
using System.Windows.Input;
using AlbeLix.Helpers;

namespace AlbeLix.Commands
{
    public sealed class OpenUrlCommand : ICommand
    {
        public void Execute(object? parameter)
        {
            // A string parameter is used as is; a Uri is turned into its string form; any other
            // type gives null.
            string? website = parameter as string ?? (parameter as Uri)?.ToString();
            if (website == null) return;
            InternetHelper.OpenUrl(website);
        }

        public bool CanExecute(object? parameter)
        {
            // CanExecute is re-queried whenever CommandManager suggests it.
            return parameter != null;
        }

        public event EventHandler? CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

    }
}
