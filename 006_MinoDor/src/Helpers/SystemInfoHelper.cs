/*
 * Builds a diagnostic zip at a given path. It holds an exported Application event log, an msinfo32
 * report, copies of the app's .log and .json files, and any extra files the caller names.
 * WriteSysInfoToFile runs on a task-factory task and gathers temp files from WriteEventLogToFile
 * and WriteMsInfo32ToFile. It copies the log files while the logger reports being unlocked, then
 * hands everything to ZipFiles. Gathered temp files are deleted once zipped; the caller's extra
 * files are only added.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using AlbeLix.Models;
using CytaLin.Commons.Interfaces;
using File = System.IO.File;
using Path = System.IO.Path;

namespace MinoDor.Helpers
{
    public class SystemInfoHelper
    {
        /// <summary>
        /// Returns whether the zip exists afterwards; false when zipping throws or the task is
        /// cancelled.
        /// </summary>
        public static async System.Threading.Tasks.Task<bool> WriteSysInfoToFile(string path, AppInformation appInfo, ICytaLin logger, List<string> additionalFiles)
        {
            return await System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    var files = new List<string>();
                    // A failure in either report ends this block and is only logged: a missing
                    // event log also skips msinfo32, while a failing msinfo32 keeps the event log
                    // already listed.
                    try
                    {
                        var eventlogPath = WriteEventLogToFile();
                        if (File.Exists(eventlogPath))
                        {
                            files.Add(eventlogPath);
                        }
                        else
                        {
                            throw new ApplicationException("Eventlog file has not been added to system information");
                        }
                        var msinfoPath = WriteMsInfo32ToFile();
                        if (File.Exists(msinfoPath))
                        {
                            files.Add(msinfoPath);
                        }
                        else
                        {
                            throw new ApplicationException("MsInfo32 file has not been added to system information");
                        }
                    }
                    catch (Exception e)
                    {
                        logger?.Error(e);
                    }

                    var logpath = AlbeLix.Helpers.ApplicationPathHelper.GetApplicationLocalAppDataPath(appInfo);
                    try
                    {
                        // Log files are read only if there is no logger or it reports being
                        // unlocked after this call; otherwise none are copied.
                        logger?.Unlock();
                        if (logger == null || logger.IsUnlocked)
                        {
                            var logs = new List<string>(Directory.GetFiles(logpath, "*.log"));
                            logs.AddRange(Directory.GetFiles(logpath, "*.json"));
                            if (logs.Count > 0)
                            {
                                foreach (var filepath in logs)
                                {
                                    var name = Path.GetFileName(filepath);
                                    if (!String.IsNullOrWhiteSpace(name))
                                    {
                                        // Copies go to the temp folder under the same name,
                                        // replacing older copies; ZipFiles deletes them once
                                        // added.
                                        var copyPath = Path.Combine(Path.GetTempPath(), name);
                                        if (File.Exists(copyPath))
                                        {
                                            File.Delete(copyPath);
                                        }
                                        File.Copy(filepath, copyPath);
                                        files.Add(copyPath);
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        // Relocks whenever the logger is unlocked, even if copying threw.
                        if (logger != null && logger.IsUnlocked)
                        {
                            logger.Lock();
                        }
                    }
                    try
                    {
                        return ZipFiles(path, files, additionalFiles);
                    }
                    catch (Exception e)
                    {
                        logger?.Error(e);
                        return false;
                    }
                }
                catch (System.Threading.Tasks.TaskCanceledException)
                {
                    return false;
                }
            });
        }

        /// <summary>
        /// Exports Application log events with ID 1000 or 1026, with their messages in the
        /// invariant culture, to EventLog.evtx in the temp folder, replacing an earlier export. An
        /// EventLogException whose message equals that of Win32 error 267 is ignored and the path
        /// is still returned; any other is rethrown. The caller checks whether the file exists.
        /// </summary>
        private static string WriteEventLogToFile()
        {
            var logFilePath = "Application";
            var exportFilter = "<QueryList><Query Id=\"0\" Path = \"Application\"><Select Path=\"Application\">*[System[(EventID=1000 or EventID=1026)]]</Select></Query></QueryList>";
            var exportFile = Path.Combine(Path.GetTempPath(), "EventLog.evtx");
            if (File.Exists(exportFile))
            {
                File.Delete(exportFile);
            }
            try
            {
                var logSession = EventLogSession.GlobalSession;
                logSession.ExportLogAndMessages(logFilePath, PathType.LogName, exportFilter, exportFile, true, CultureInfo.InvariantCulture);
            }
            catch(EventLogException e)
            {
                if (!new Win32Exception(267).Message.Equals(e.Message))
                {
                    throw;
                }
            }
            return exportFile;
        }

        /// <summary>
        /// With a null or empty list nothing is written, and the result is only whether a file
        /// already sat at the destination. Otherwise an existing destination is deleted, or its
        /// parent folder is created. Each existing gathered file is added under its bare name and
        /// deleted, and extra files are added but kept.
        /// </summary>
        private static bool ZipFiles(string destinationPath, List<string> filesToZip, List<string> additionalFiles)
        {
            if (filesToZip != null && filesToZip.Count > 0)
            {
                if (File.Exists(destinationPath))
                {
                    File.Delete(destinationPath);
                }
                else
                {
                    if (!Directory.Exists(Path.GetDirectoryName(destinationPath)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(destinationPath));
                    }
                }
                using (var archive = ZipFile.Open(destinationPath, ZipArchiveMode.Create))
                {
                    foreach (var filesToZipName in filesToZip)
                    {
                        if (File.Exists(filesToZipName))
                        {
                            archive.CreateEntryFromFile(filesToZipName, Path.GetFileName(filesToZipName));
                            File.Delete(filesToZipName);
                        }
                    }

                    if (additionalFiles != null)
                    {
                        foreach (var additionalFile in additionalFiles)
                        {
                            if (File.Exists(additionalFile))
                            {
                                archive.CreateEntryFromFile(additionalFile, Path.GetFileName(additionalFile));
                            }
                        }
                    }
                }
            }
            return File.Exists(destinationPath);
        }
        
        /// <summary>
        /// Runs msinfo32.exe from the system folder with /nfo to write SystemInformation.nfo to the
        /// temp folder. It returns that path on exit code 0; a non-zero exit or a missing
        /// executable throws.
        /// </summary>
        private static string WriteMsInfo32ToFile()
        {
            var processPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "msinfo32.exe");
            if (!String.IsNullOrEmpty(processPath) && File.Exists(processPath))
            {
                var exportFile = Path.Combine(Path.GetTempPath(), "SystemInformation.nfo");
                if (File.Exists(exportFile))
                {
                    File.Delete(exportFile);
                }
                var p = new Process
                {
                    StartInfo = new ProcessStartInfo
                    {
                        FileName = processPath,
                        Arguments = "/nfo \"" + exportFile + "\"",
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true
                    }
                };
                p.Start();
                string cv_error = null;
                // Both redirected streams are drained on their own threads, so the child cannot
                // stall on a full pipe while WaitForExit waits.
                var errorReader = new System.Threading.Thread(() => { cv_error = p.StandardError.ReadToEnd(); });
                errorReader.Start();
                string cv_out = null;
                var outputReader = new System.Threading.Thread(() => { cv_out = p.StandardOutput.ReadToEnd(); });
                outputReader.Start();  // run asynchronously
                string msInfo32Log = null;
                var exitCode = -1;
                p.WaitForExit();
                exitCode = p.ExitCode;
                // Joined after exit so both readers have finished before the process is closed.
                outputReader.Join();
                errorReader.Join();

                p.Close();

                if (exitCode == 0)
                {
                    return exportFile;
                }
                else
                {
                    if (!String.IsNullOrWhiteSpace(msInfo32Log))
                    {
                        throw new ApplicationException(msInfo32Log);
                    }
                    throw new ApplicationException("MsInfo32 ExitCode != 0");
                }
            }
            throw new FileNotFoundException("MSInfo32.exe was not found at " + processPath);
        }
    }
}
