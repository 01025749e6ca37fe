/*
 * Shows localized update notices on the GUI thread through ViewHelper.ExecuteOnGuiThread. Both
 * methods look up the title and body in the current WPF application's resources and prefix the
 * title with the program name. They pick a versioned body when a version is given and give up,
 * with an optional error log, if either text is missing. The manual variant asks Yes/No and opens
 * the given URL on Yes, while the other only informs.
 */
using AlbeLix.Helpers;
using CytaLin.Commons.Interfaces;
using System.Windows;

namespace MinoDor.Helpers
{
    public class UpdateMessageHelper
    {
        public static void ShowManualUpdateAvailable(string programName, string url, string version = null, ICytaLin logger = null)
        {
            ViewHelper.ExecuteOnGuiThread(() =>
            {
                // With no running WPF application the request is dropped without logging, since
                // the logger call comes later.
                if (Application.Current == null) { return; }

                string text;
                string caption = Application.Current.TryFindResource("MinoDor.DefaultDownloadUpdateManuallyHandler.Title") as string;
                // The program name is only prefixed when the title resource is found, so a missing
                // title resource is still caught as empty by the check below.
                if (!string.IsNullOrWhiteSpace(caption))
                    caption = programName + " - " + caption;

                // Example: version "2.1" with a TextWithVersion resource containing {0} puts 2.1
                // in that spot; an empty or whitespace version uses the plain Text resource
                // instead.
                if (string.IsNullOrWhiteSpace(version))
                {
                    text = Application.Current.TryFindResource("MinoDor.DefaultDownloadUpdateManuallyHandler.Text") as string;
                }
                else
                {
                    text = Application.Current.TryFindResource("MinoDor.DefaultDownloadUpdateManuallyHandler.TextWithVersion") as string;
                    if (!string.IsNullOrWhiteSpace(text))
                        text = string.Format(text, version);
                }

                // TryFindResource returns null for a missing key, and the as-cast turns a
                // non-string resource into null, so both cases end here and no box is shown.
                if (string.IsNullOrWhiteSpace(caption) || string.IsNullOrWhiteSpace(text))
                {
                    logger?.Error("Error showing ManualUpdateAvailable message box. Could not find translations.");
                    return;
                }

                // Owned by the main window when one exists; only Yes opens the URL, and No or
                // closing the box does nothing.
                var httpResultDialogResult = MessageBox.Show(Application.Current?.MainWindow, text, caption, MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                if (httpResultDialogResult == MessageBoxResult.Yes)
                {
                    InternetHelper.OpenUrl(url);
                }
            });
        }

        public static void ShowUpdateAvailable(string programName, string version = null, ICytaLin logger = null)
        {
            ViewHelper.ExecuteOnGuiThread(() =>
            {
                if (Application.Current == null) { return; }

                string text;
                string caption = Application.Current.TryFindResource("MinoDor.DefaultDownloadUpdateHandler.Title") as string;
                // As above, the program name is only prefixed when the title resource is found.
                if (!string.IsNullOrWhiteSpace(caption))
                    caption = programName + " - " + caption;

                if (string.IsNullOrWhiteSpace(version))
                {
                    text = Application.Current.TryFindResource("MinoDor.DefaultDownloadUpdateHandler.Text") as string;
                }
                else
                {
                    text = Application.Current.TryFindResource("MinoDor.DefaultDownloadUpdateHandler.TextWithVersion") as string;
                    if (!string.IsNullOrWhiteSpace(text))
                        text = string.Format(text, version);
                }

                if (string.IsNullOrWhiteSpace(caption) || string.IsNullOrWhiteSpace(text))
                {
                    logger?.Error("Error showing UpdateAvailable message box. Could not find translations.");
                    return;
                }

                // The box has no owner window and a single OK button, so its result is discarded.
                _ = MessageBox.Show(text, caption, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            });
        }
    }
}
