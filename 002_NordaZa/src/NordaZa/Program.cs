/*
 * Starts a configured program, first applying a pending update or restoring a backup folder when
 * one is due. Main loads the configuration from Launcher.cfg and resolves empty paths and the
 * {NordaZaPath} placeholder in FillDefaults, which must run before anything reads a path. It then
 * handles a -restart request, or runs UpdateManager and starts the target with the launcher's own
 * arguments re-quoted. On restart it polls every 500 ms until other instances of the target have
 * exited or a timeout passes, then starts the target with -showRegistration.
 */
using NordaZa.DynamicAssembly;
using NordaZa.Update;
using NordaZa.UpdateRoutines.Plugin.Base.Configuration;
using Alnetor.Launcher.Update.Configuration;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;

namespace NordaZa
{
    public class Program
    {
        /// <summary>
        /// Replaced in each configured path by the launcher's directory, so "{NordaZaPath}\Data"
        /// becomes "C:\Apps\Launcher\Data" when the launcher runs from C:\Apps\Launcher.
        /// </summary>
        private const string _nordaZaPathPlaceholder = "{NordaZaPath}";

        private static readonly string _showRegistrationParameter = "-showRegistration";
        private static readonly string _restartParameter = "-restart";
        /// <summary>
        /// The text after "=" is parsed as whole seconds, as in "-timeoutSeconds=10".
        /// </summary>
        private static readonly string _restartTimeoutParameter = "-timeoutSeconds=";
        /// <summary>
        /// Used when no valid timeout argument is given.
        /// </summary>
        private static readonly TimeSpan _callingProgramWaitTimeout = TimeSpan.FromSeconds(30);
        private static readonly TimeSpan _callingProgramPollInterval = TimeSpan.FromMilliseconds(500);

        static void Main(string[] args)
        {
            ConfigurationManager<UpdateConfiguration> configurationManager = new ConfigurationManager<UpdateConfiguration>();
            UpdateConfiguration updateConfiguration = configurationManager.Load();
            // Load gives null for a missing or malformed Launcher.cfg: then the program to start is unknown.
            if (updateConfiguration == null)
            {
                return;
            }
            // Runs before the restart check so HandleRestart also sees a resolved ExecutablePath.
            FillDefaults(ref updateConfiguration);

            // -restart is only recognised as the first argument; the later arguments are scanned
            // for the timeout.
            if (args.Length > 0 && args[0] == _restartParameter)
            {
                HandleRestart(args, updateConfiguration);
                return;
            }

            UpdateManager updateManager = new UpdateManager(updateConfiguration);

            // A ready update takes precedence, and a revert is only considered when no update is
            // ready, so both never run in one launch.
            if (updateManager.UpdateReady())
            {
                updateManager.ApplyUpdate();
            }
            else if (updateManager.ShouldBeReverted())
            {
                updateManager.Revert();
            }

            if (!File.Exists(updateConfiguration.ExecutablePath))
            {
                return;
            }

            Process.Start(
                new ProcessStartInfo
                {
                    FileName = updateConfiguration.ExecutablePath,
                    Arguments = args.Length > 0 ? args.Select(QuoteArgument).Aggregate((current, s) => current + " " + s) : ""
                });
        }

        /// <summary>
        /// Quotes one argument so the Windows command-line parser reads it back unchanged.
        /// Backslashes are only doubled where they precede a quote, so "C:\My Dir\" (one trailing
        /// backslash) becomes "\"C:\My Dir\\\"" and a\"b becomes "\"a\\\"b\"".
        /// </summary>
        private static string QuoteArgument(string arg)
        {
            // An empty argument falls through and becomes "" so it is not lost.
            if (arg.Length > 0 && arg.IndexOfAny(new[] { ' ', '\t', '"' }) < 0)
            {
                return arg;
            }

            StringBuilder builder = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in arg)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }

                // Backslashes before a quote are doubled and one more escapes the quote: one
                // backslash then a quote gives three backslashes; elsewhere they are kept as they
                // are.
                builder.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                backslashes = 0;
                builder.Append(c);
            }

            // Trailing backslashes are doubled so the closing quote is not escaped.
            builder.Append('\\', backslashes * 2).Append('"');
            return builder.ToString();
        }

        /// <summary>
        /// Nothing is started when the executable is missing or another instance still runs after
        /// the timeout; the launcher's other arguments are not forwarded.
        /// </summary>
        private static void HandleRestart(string[] args, UpdateConfiguration configuration)
        {
            if (!File.Exists(configuration.ExecutablePath))
            {
                return;
            }

            TimeSpan waitTimeout = GetCallingProgramWaitTimeout(args);
            if (!WaitForCallingProgramToClose(configuration.ExecutablePath, waitTimeout, _callingProgramPollInterval))
            {
                return;
            }

            Process.Start(
                new ProcessStartInfo
                {
                    FileName = configuration.ExecutablePath,
                    Arguments = _showRegistrationParameter
                });
        }

        /// <summary>
        /// Each of the five paths gets a default under the launcher directory when empty or
        /// whitespace; otherwise every {NordaZaPath} in it is replaced. The order matters: the
        /// ProgramFolder default looks at the resolved BackupFolder, and the ExecutablePath default
        /// uses the resolved ProgramFolder.
        /// </summary>
        private static void FillDefaults(ref UpdateConfiguration configuration)
        {
            string nordaZaPath = GetNordaZaPath();

            if (String.IsNullOrWhiteSpace(configuration.DownloadFolder))
            {
                configuration.DownloadFolder = Path.Combine(nordaZaPath, "Download");
            }
            else
            {
                configuration.DownloadFolder = configuration.DownloadFolder.Replace(_nordaZaPathPlaceholder, nordaZaPath);
            }
            if (String.IsNullOrWhiteSpace(configuration.BackupFolder))
            {
                configuration.BackupFolder = Path.Combine(nordaZaPath, "Backup");
            }
            else
            {
                configuration.BackupFolder = configuration.BackupFolder.Replace(_nordaZaPathPlaceholder, nordaZaPath);
            }
            if (String.IsNullOrWhiteSpace(configuration.ProgramFolder))
            {
                configuration.ProgramFolder = Path.Combine(nordaZaPath, "Program");
                // With neither a Program nor a Backup folder, the program is taken to sit in the
                // launcher directory itself; if Backup exists, Program is kept so ShouldBeReverted
                // can move the backup there.
                if (!Directory.Exists(configuration.ProgramFolder) && !Directory.Exists(configuration.BackupFolder))
                {
                    configuration.ProgramFolder = nordaZaPath;
                }
            }
            else
            {
                configuration.ProgramFolder = configuration.ProgramFolder.Replace(_nordaZaPathPlaceholder, nordaZaPath);
            }
            if (String.IsNullOrWhiteSpace(configuration.ExecutablePath))
            {
                configuration.ExecutablePath = Path.Combine(configuration.ProgramFolder, configuration.LaunchingExecutable);
            }
            else
            {
                configuration.ExecutablePath = configuration.ExecutablePath.Replace(_nordaZaPathPlaceholder, nordaZaPath);
            }
            if (String.IsNullOrWhiteSpace(configuration.LauncherFolder))
            {
                configuration.LauncherFolder = nordaZaPath;
            }
            else
            {
                configuration.LauncherFolder = configuration.LauncherFolder.Replace(_nordaZaPathPlaceholder, nordaZaPath);
            }
        }

        private static string GetNordaZaPath()
        {
            Assembly entryAssembly = Assembly.GetEntryAssembly();
            // With no entry assembly available, the application domain's base directory is used
            // instead.
            if (entryAssembly == null)
            {
                return AppDomain.CurrentDomain.BaseDirectory;
            }

            return Path.GetDirectoryName(entryAssembly.Location);
        }

        /// <summary>
        /// The first argument starting with the prefix, compared case-insensitively, decides. A
        /// malformed or negative value ends the search and gives the 30-second default, so
        /// "-timeoutSeconds=abc" yields 30 s and "-TIMEOUTSECONDS=5" yields 5 s.
        /// </summary>
        private static TimeSpan GetCallingProgramWaitTimeout(string[] args)
        {
            if (args == null || args.Length == 0)
            {
                return _callingProgramWaitTimeout;
            }

            foreach (string arg in args)
            {
                if (String.IsNullOrWhiteSpace(arg) ||
                    !arg.StartsWith(_restartTimeoutParameter, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                if (!Int32.TryParse(arg.Substring(_restartTimeoutParameter.Length), out int timeoutSeconds) ||
                    timeoutSeconds < 0)
                {
                    break;
                }

                return TimeSpan.FromSeconds(timeoutSeconds);
            }

            return _callingProgramWaitTimeout;
        }

        /// <summary>
        /// Returns true as soon as no other instance runs. The check after the loop still runs when
        /// the timeout is zero and the loop body never runs.
        /// </summary>
        private static bool WaitForCallingProgramToClose(string executablePath, TimeSpan timeout, TimeSpan pollInterval)
        {
            DateTime deadline = DateTime.UtcNow.Add(timeout);
            while (DateTime.UtcNow < deadline)
            {
                if (!IsProcessRunning(executablePath))
                {
                    return true;
                }

                Thread.Sleep(pollInterval);
            }

            return !IsProcessRunning(executablePath);
        }

        /// <summary>
        /// Finds processes by file name without extension, then compares full main-module paths
        /// case-insensitively, so a same-named program in another folder does not count. The
        /// launcher's own process is skipped.
        /// </summary>
        private static bool IsProcessRunning(string executablePath)
        {
            string fullExecutablePath = Path.GetFullPath(executablePath);
            Process[] processes = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(fullExecutablePath));
            bool found = false;

            foreach (Process process in processes)
            {
                try
                {
                    if (process.Id == Process.GetCurrentProcess().Id)
                    {
                        continue;
                    }

                    string processPath = process.MainModule?.FileName;
                    if (String.IsNullOrWhiteSpace(processPath))
                    {
                        continue;
                    }

                    if (String.Equals(Path.GetFullPath(processPath), fullExecutablePath, StringComparison.OrdinalIgnoreCase))
                    {
                        found = true;
                    }
                }
                catch
                {
                    // Ignore processes that cannot be inspected.
                }
                finally
                {
                    // Runs even after continue, and the loop does not stop on a match, so every
                    // Process object returned is disposed.
                    process.Dispose();
                }
            }

            return found;
        }

    }
}
