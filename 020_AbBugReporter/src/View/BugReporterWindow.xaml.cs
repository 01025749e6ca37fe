/*
 * Displays a bug report's text in a WPF window whose copy and save buttons stay collapsed unless
 * the constructor allows them. Both handlers act on the text box's current contents and pass
 * failures to the optional logger rather than letting them escape the click handler.
 */
using System;
using System.IO;
using System.Windows;
using CytaLin.Commons.Interfaces;
using Microsoft.Win32;

namespace AbBugReporter.View
{
    /// <summary>
    /// Shows a bug report, with copy and save when allowed.
    /// </summary>
    public partial class BugReporterWindow : Window
    {
        private readonly ICytaLin _log;

        public BugReporterWindow(BugReport report, ICytaLin log, bool allowCopy, bool allowSave, bool showLog, string title)
        {
            InitializeComponent();
            _log = log;
            // A null title falls back to the resource string; a missing key or a non-string
            // resource leaves the title null.
            Title = title ?? TryFindResource("AbBugReporter.WindowTitle") as string;
            ReportTextBox.Text = report.ToText(showLog);
            CopyButton.Visibility = allowCopy ? Visibility.Visible : Visibility.Collapsed;
            SaveButton.Visibility = allowSave ? Visibility.Visible : Visibility.Collapsed;
        }

        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Clipboard.SetText(ReportTextBox.Text);
            }
            catch (Exception ex)
            {
                _log?.Error("Copying the bug report failed", ex);
            }
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new SaveFileDialog { FileName = "BugReport.txt", Filter = "Text (*.txt)|*.txt" };
            // ShowDialog gives null or false when the user cancels, and only true goes on to write
            // the file.
            if (dialog.ShowDialog(this) != true) return;

            try
            {
                File.WriteAllText(dialog.FileName, ReportTextBox.Text);
            }
            catch (Exception ex)
            {
                _log?.Error("Saving the bug report failed", ex);
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
