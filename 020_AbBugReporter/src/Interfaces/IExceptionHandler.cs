/*
 * Declares one method per exception source, each with the signature of the event it is attached
 * to, so the methods can be subscribed directly as event handlers.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace DradeRia.Interfaces
{
    /// <summary>
    /// Receives the exceptions of the five sources that <see cref="AbBugReporter.AbBugReporter.SetupExceptionHandling"/> hooks.
    /// </summary>
    public interface IExceptionHandler
    {
        void Application_ThreadException(object sender, ThreadExceptionEventArgs e);
        /// <summary>
        /// Raised for every exception at the moment it is thrown, before any catch block runs.
        /// </summary>
        void CurrentDomainOnFirstChanceException(object sender, FirstChanceExceptionEventArgs e);
        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e);
        void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e);
        void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e);
    }
}
