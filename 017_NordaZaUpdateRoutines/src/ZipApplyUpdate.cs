/*
 * Applies a downloaded zip update to the launcher's program folder. Init must run first, because
 * both other methods read the stored configuration. CanApplyUpdate then decides whether
 * ApplyUpdate may run. ApplyUpdate moves the current program folder aside as the backup and
 * extracts the zip in its place. On success it clears the download folder and drops the backup.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using NordaZa.UpdateRoutines.Plugin.Base.ApplyUpdate;
using NordaZa.UpdateRoutines.Plugin.Base.Configuration;

namespace NordaZa.UpdateRoutines
{
    /// <summary>
    /// Replaces the program folder by the zip payload in the download folder, keeping a backup until it is in place.
    /// </summary>
    public class ZipApplyUpdate : IApplyUpdate
    {
        private UpdateConfiguration _config;

        public void Init(UpdateConfiguration configuration)
        {
            _config = configuration;
        }

        public bool CanApplyUpdate()
        {
            // True only when the download folder exists, holds no "*.part" file and holds at least
            // one zip, so a download still coming in is not applied.
            return Directory.Exists(_config.DownloadFolder) &&
                   !Directory.GetFiles(_config.DownloadFolder, "*.part").Any() &&
                   Directory.GetFiles(_config.DownloadFolder, "*.zip").Any();
        }

        public void ApplyUpdate()
        {
            // This runs outside the try, so without a zip it throws to the caller. With several
            // zips, the first one GetFiles returns is used.
            string payload = Directory.GetFiles(_config.DownloadFolder, "*.zip").First();
            bool programMoved = false;
            try
            {
                if (Directory.Exists(_config.ProgramFolder))
                {
                    if (Directory.Exists(_config.BackupFolder))
                    {
                        // An older backup is removed first, because Directory.Move throws when the
                        // target already exists.
                        Directory.Delete(_config.BackupFolder, true);
                    }
                    Directory.Move(_config.ProgramFolder, _config.BackupFolder);
                    programMoved = true;
                }
                ZipFile.ExtractToDirectory(payload, _config.ProgramFolder);
            }
            catch (Exception)
            {
                // Program untouched (e.g. locked): the update is tried again at the next start.
                // Otherwise Backup stays and Program is gone, so the next start reverts.
                if (programMoved)
                {
                    if (Directory.Exists(_config.ProgramFolder))
                    {
                        Directory.Delete(_config.ProgramFolder, true);
                    }
                    EmptyDownloadFolder();
                }
                return;
            }

            // The download folder is emptied before the backup is deleted, so CanApplyUpdate does
            // not find the applied zip again at the next start.
            EmptyDownloadFolder();
            if (Directory.Exists(_config.BackupFolder))
            {
                Directory.Delete(_config.BackupFolder, true);
            }
        }

        private void EmptyDownloadFolder()
        {
            DirectoryInfo downloadFolder = new DirectoryInfo(_config.DownloadFolder);
            foreach (FileInfo file in downloadFolder.GetFiles())
            {
                file.Delete();
            }
            foreach (DirectoryInfo folder in downloadFolder.GetDirectories())
            {
                folder.Delete(true);
            }
        }
    }
}
