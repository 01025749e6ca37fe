/*
 * Drives one update retrieval and reports each step through an optional callback. It queries the
 * server, then downloads the payload through RemoteUpdateService. A setup program is run, waited
 * for and deleted, while a zip stays where the download put it. Every exception is logged and
 * reported as Failed rather than thrown, so the returned task completes normally either way.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using AlbeLix.Models;
using AbUpdate.Model.Enums;
using AbUpdate.Model.Interfaces;
using AbUpdate.Model.Models;
using AbUpdate.Model.Remote;
using CytaLin.Commons.Interfaces;

namespace AbUpdate.Model
{
    /// <summary>
    /// Checks for an update and retrieves it: an automatic update is left as a zip in NordaZa's download folder, a
    /// setup program is run and removed afterwards.
    /// </summary>
    public class AbUpdateManager : IAbUpdateManager
    {
        private readonly ICytaLin _log;
        private readonly RemoteUpdateService _remoteUpdateService;

        public AbUpdateManager(ICytaLin log, RemoteUpdateService remoteUpdateService)
        {
            _log = log;
            _remoteUpdateService = remoteUpdateService;
        }

        public Task<UpdateCheckResult> CheckForUpdateAsync(AppInformation appInformation, CultureInfo culture, bool isDebug)
        {
            return _remoteUpdateService.GetUpdateInformationAsync(appInformation, culture, isDebug);
        }

        public async Task RetrieveUpdateAsync(AppInformation appInformation, CultureInfo culture, bool isDebug,
            Action<UpdateDownloadProgress> onProgress)
        {
            // Progress and size default to 0, so only the Downloading step carries byte counts.
            void Report(UpdateDownloadState state, long progress = 0, long size = 0) =>
                onProgress?.Invoke(new UpdateDownloadProgress(state, progress, size));

            try
            {
                Report(UpdateDownloadState.Initialized);
                Report(UpdateDownloadState.Querying);
                var update = await _remoteUpdateService.GetUpdateInformationAsync(appInformation, culture, isDebug);
                // An available update without a URI is treated the same as no update.
                if (!update.IsUpdateAvailable || update.UpdateUri == null)
                {
                    Report(UpdateDownloadState.NoUpdate);
                    return;
                }

                Report(UpdateDownloadState.StartingDownload);
                var isSetup = update.UpdateType == UpdateType.Innosetup;
                // Example: AppName "Foo" and version 2.1 give "Foo_2.1.zip". The invariant culture
                // keeps the dot as the separator whatever the current culture is.
                var fileName = appInformation.AppName + "_" + update.UpdateVersion.ToString(CultureInfo.InvariantCulture) +
                               (isSetup ? ".exe" : ".zip");
                var file = await _remoteUpdateService.DownloadUpdateAsync(update.UpdateUri, fileName,
                    (received, size) => Report(UpdateDownloadState.Downloading, received, size));
                Report(UpdateDownloadState.UpdateDownloaded);

                if (isSetup)
                {
                    Report(UpdateDownloadState.InstallationStarted);
                    // Process.Start may return null, hence the null check. The wait runs on a pool
                    // thread so that the caller's thread is not blocked while setup runs.
                    using (var setup = Process.Start(file))
                    {
                        await Task.Run(() => setup?.WaitForExit());
                    }

                    File.Delete(file);
                }

                Report(UpdateDownloadState.Completed);
            }
            catch (Exception ex)
            {
                _log?.Error("Retrieving the update failed", ex);
                Report(UpdateDownloadState.Failed);
            }
        }
    }
}
