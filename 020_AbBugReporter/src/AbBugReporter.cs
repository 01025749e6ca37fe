/*
 * Wires one IExceptionHandler to the WPF dispatcher, the app domain, the task scheduler and
 * Windows Forms. It also offers DefaultExceptionHandler as a ready handler that calls the given
 * ShowBugReporter.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using DradeRia.Interfaces;
using DradeRiaDefault;

namespace AbBugReporter
{
    /// <summary>
    /// Hooks an <see cref="IExceptionHandler"/> to the application's exception sources.
    /// </summary>
    public static class AbBugReporter
    {
        public static void SetupExceptionHandling(Application application, IExceptionHandler exceptionHandler)
        {
            // Each call subscribes again, so calling this twice makes the handler run twice per
            // exception.
            application.DispatcherUnhandledException += exceptionHandler.Dispatcher_UnhandledException;
            AppDomain.CurrentDomain.UnhandledException += exceptionHandler.CurrentDomain_UnhandledException;
            // FirstChanceException is raised for every thrown exception, including ones that are
            // caught later.
            AppDomain.CurrentDomain.FirstChanceException += exceptionHandler.CurrentDomainOnFirstChanceException;
            TaskScheduler.UnobservedTaskException += exceptionHandler.TaskScheduler_UnobservedTaskException;
            System.Windows.Forms.Application.ThreadException += exceptionHandler.Application_ThreadException;
        }

        public static IExceptionHandler GetDefaultExceptionHandler(ShowBugReporter showBugReporter)
        {
            return new DefaultExceptionHandler(showBugReporter);
        }
    }
}
