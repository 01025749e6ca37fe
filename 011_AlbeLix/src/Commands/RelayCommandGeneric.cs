/*
 * A typed delegate-backed ICommand that casts the untyped command parameter to T before calling
 * the action or predicate.
 */
using System;
using System.Windows.Input;

namespace AlbeLix.Commands
{
    public sealed class RelayCommandGeneric<T> : ICommand
    {
        #region Fields

        readonly Action<T?> _execute = default!;
        readonly Predicate<T?> _canExecute = default!;

        #endregion

        #region Constructors

        public RelayCommandGeneric(Action<T?> execute) : this(execute, null) { }

        public RelayCommandGeneric(Action<T?> execute, Predicate<T?>? canExecute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            // The null-forgiving operator lets a missing predicate be stored as null; CanExecute
            // and the event accessors check for it.
            _canExecute = canExecute!;
        }

        public bool CanExecute(object? parameter)
        {
            if (_canExecute == null) return true;

            // A boxed value of T, or of a derived type, passes this pattern match.
            if (parameter is T castedParameter)
            {
                return _canExecute(castedParameter);
            }

            // A null parameter is passed as default(T) only when T can hold null; for other wrong
            // types CanExecute returns false.
            return parameter == null && _canRepresentNullParameter && _canExecute(default(T));
        }

        public event EventHandler? CanExecuteChanged
        {
            add
            {
                // With no predicate the command never changes state, so no handlers are
                // registered.
                if (_canExecute != null)
                    CommandManager.RequerySuggested += value;
            }
            remove
            {
                if (_canExecute != null)
                    CommandManager.RequerySuggested -= value;
            }
        }

        public void Execute(object? parameter)
        {
            if (parameter is T castedParameter)
            {
                _execute(castedParameter);
            }
            else if (parameter == null && _canRepresentNullParameter)
            {
                // Reached only for null when T is a reference or Nullable type.
                _execute(default!);
            }
            else
            {
                // Example: for T = int, a null or string parameter throws here.
                throw new ArgumentException($"Expected a parameter of type '{typeof(T)}' but received '{(parameter?.GetType().ToString() ?? "null")}'.", nameof(parameter));
            }
        }
        #endregion

        /// <summary>
        /// Computed once per closed generic type: true for reference types and Nullable&lt;T&gt;,
        /// false for types such as int.
        /// </summary>
        private static readonly bool _canRepresentNullParameter = default(T) == null;
    }
}
