/*
 * A delegate-backed ICommand: Execute forwards the untyped parameter to the given action, and
 * CanExecute to an optional predicate.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace AlbeLix.Commands
{
    public sealed class RelayCommand : ICommand
    {
        #region Fields
        private readonly Action<object?> _execute;
        private readonly Predicate<object?>? _canExecute;
        #endregion

        #region Constructors
        public RelayCommand(Action<object?> execute) : this(execute, null) { }

        public RelayCommand(Action<object?> execute, Predicate<object?>? canExecute)
        {
            // A null action is rejected at construction, so Execute never has to check it.
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }
        #endregion

        #region ICommand members

        [DebuggerStepThrough]
        public bool CanExecute(object? parameter) => _canExecute == null || _canExecute(parameter);

        public event EventHandler? CanExecuteChanged
        {
            // Handlers go to CommandManager.RequerySuggested, so WPF raises re-evaluation on focus
            // and input changes, not on demand.
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public void Execute(object? parameter)
        {
            _execute(parameter);
        }
        #endregion
    }
}
