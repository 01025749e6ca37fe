/*
 * Sends unhandled exceptions from the dispatcher, the app domain, thread exception events and
 * unobserved tasks to a ShowBugReporter delegate. First-chance exceptions are only logged at debug
 * level, since they also fire for exceptions that are caught later. Dispatcher and unobserved task
 * exceptions are marked handled, so they don't go on to end the process.
 */
using System;
using System.Threading;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows.Threading;
using DradeRia.Interfaces;
using CytaLin.Commons.Interfaces;

namespace DradeRiaDefault
{
    internal class DefaultExceptionHandler : IExceptionHandler
    {
        public ICytaLin Logger { get; set; }
        private readonly ShowBugReporter _action;

        public DefaultExceptionHandler(ShowBugReporter action, ICytaLin logger = null)
        {
            _action = action;
            Logger = logger;
            // Throws for a null action, so every handler can invoke _action without a null check.
            if (action == null) throw new ArgumentNullException(nameof(action), "No ShowBugReporter delegate provided");
        }

        public void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Handled is set before the reporter runs, so the dispatcher continues instead of
            // letting the exception crash the app.
            e.Handled = true;
            _action.Invoke(e.Exception);
        }

        public void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var ex = (Exception) e.ExceptionObject;
            // App domain exceptions can arrive on any thread. Dispatcher.Invoke runs the reporter
            // on the UI thread and waits for it before returning.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                _action.Invoke(ex);
            });
        }

        public void CurrentDomainOnFirstChanceException(object sender, FirstChanceExceptionEventArgs e)
        {
            Logger?.Debug(e.Exception);
        }

        public void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            _action.Invoke(e.Exception);
        }

        public void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            e.SetObserved();
              // Handle calls the reporter once for each inner exception, so a task that faulted
              // with two exceptions shows it twice. Returning true marks each one handled, so
              // Handle rethrows nothing.
              e.Exception.Handle(ex =>
              {
                  _action.Invoke(ex);
                  return true;
              });
        }
    }
}
