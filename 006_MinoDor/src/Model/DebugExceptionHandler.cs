/*
 * Routes all five exception events of the handler interface (dispatcher, app domain unhandled,
 * first-chance, thread and unobserved task) into one private method that stops in the debugger.
 * First-chance notifications fire for each thrown exception, even ones caught later, so a debug
 * session breaks on every throw. No handler marks its exception as handled or observed, so the
 * runtime's usual handling goes on after the break.
 */
using DradeRia.Interfaces;
using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace MinoDor.Model
{
    public class DebugExceptionHandler : IExceptionHandler
    {
        public void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            BreakOnException(sender, e);
        }

        public void CurrentDomainOnFirstChanceException(object sender, FirstChanceExceptionEventArgs e)
        {
            BreakOnException(sender, e);
        }

        public void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            BreakOnException(sender, e);
        }

        public void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            BreakOnException(sender, e);
        }

        public void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            BreakOnException(sender, e);
        }

        private void BreakOnException(object sender, EventArgs e)
        {
            Exception exception = null;

            if (e is DispatcherUnhandledExceptionEventArgs)
                exception = (e as DispatcherUnhandledExceptionEventArgs)?.Exception;

            if (e is UnobservedTaskExceptionEventArgs)
                exception = (e as UnobservedTaskExceptionEventArgs)?.Exception;

            if (e is FirstChanceExceptionEventArgs)
                exception = (e as FirstChanceExceptionEventArgs)?.Exception;

            if (e is UnhandledExceptionEventArgs)
                exception = (e as UnhandledExceptionEventArgs)?.ExceptionObject as Exception;

            // Debugger.Break halts an attached debugger here, with the caller's sender and event
            // arguments still on the stack for inspection.
            System.Diagnostics.Debugger.Break();
        }
    }
}
