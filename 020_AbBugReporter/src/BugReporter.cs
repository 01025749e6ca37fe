/*
 * CreateBugReport fills a BugReport from the app information, the running system and the caller's
 * data, and ShowBugReporterPopup then displays it in a BugReporterWindow. The popup is created
 * through the dispatcher, so it can be called from any thread. The returned task tells the caller
 * when the user has closed the window.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using AlbeLix.Models;
using AbBugReporter.View;
using CytaLin.Commons.Interfaces;

namespace AbBugReporter
{
    /// <summary>
    /// Builds a bug report and shows it in a window from which it can be copied or saved.
    /// </summary>
    public static class BugReporter
    {
        public static BugReport CreateBugReport(AppInformation appInformation, Exception exception, List<string> log,
            string email, string userId, string languageName)
        {
            return new BugReport
            {
                CreatedUtc = DateTime.UtcNow,
                AppTitle = appInformation?.Title,
                AppId = appInformation?.AppId ?? 0,
                Version = appInformation?.VersionString,
                BuildNumber = appInformation?.BuildNumber,
                OperatingSystem = Environment.OSVersion.VersionString + (Environment.Is64BitOperatingSystem ? ", 64 bit" : ", 32 bit"),
                Framework = Environment.Version.ToString(),
                LanguageName = languageName,
                Email = email,
                UserId = userId,
                Exception = exception?.ToString(),
                Log = log
            };
        }

        /// <summary>
        /// Shows the report on the UI thread; the task ends when the window is closed.
        /// </summary>
        public static Task ShowBugReporterPopup(BugReport report, ICytaLin log, bool allowCopy, bool allowSave,
            bool isModal, bool showLog, bool shutdownOnClose, string title)
        {
            var closed = new TaskCompletionSource<bool>();
            // Without a running Application, the current thread's dispatcher is used.
            var dispatcher = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
            dispatcher.InvokeAsync(() =>
            {
                var window = new BugReporterWindow(report, log, allowCopy, allowSave, showLog, title);
                window.Closed += (sender, args) =>
                {
                    if (shutdownOnClose) Application.Current?.Shutdown();
                    closed.TrySetResult(true);
                };
                // With isModal, ShowDialog blocks the queued callback until the window closes. In
                // both modes the task completes from the Closed handler, after any shutdown
                // request.
                if (isModal) window.ShowDialog();
                else window.Show();
            });
            return closed.Task;
        }
    }
}
