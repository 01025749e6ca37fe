using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using DradeRia.Interfaces;

namespace DradeRiaDefault
{
    /// <summary>
    /// Shows the bug reporter for an unhandled exception.
    /// </summary>
    public delegate void ShowBugReporter(Exception exception);

    /// <summary>
    /// Hands every unhandled exception to a <see cref="ShowBugReporter"/>; first-chance exceptions are left alone.
    /// </summary>
    internal sealed class DefaultExceptionHandler : IExceptionHandler
    {
        private readonly ShowBugReporter _action;

        public DefaultExceptionHandler(ShowBugReporter action)
        {
            _action = action ?? throw new ArgumentNullException(nameof(action), "No ShowBugReporter delegate provided");
        }

        public void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            e.Handled = true;
            _action(e.Exception);
        }

        public void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var exception = (Exception)e.ExceptionObject;
            Application.Current?.Dispatcher.Invoke(() => _action(exception));
        }

        public void CurrentDomainOnFirstChanceException(object sender, FirstChanceExceptionEventArgs e)
        {
        }

        public void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            _action(e.Exception);
        }

        public void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            e.SetObserved();
            e.Exception.Handle(ex =>
            {
                _action(ex);
                return true;
            });
        }
    }
}
