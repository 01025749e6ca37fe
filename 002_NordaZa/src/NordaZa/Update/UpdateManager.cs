/*
 * Decides the startup step for Program. An update is ready when the download folder exists, holds
 * files and holds no *.part file. A revert is due when the backup folder exists but the program
 * folder does not, and it is done by renaming the backup into place. ApplyUpdate runs only the
 * first plugin whose CanApplyUpdate is true.
 */
using System.IO;
using System.Linq;
using NordaZa.Update.ApplyUpdate;
using NordaZa.UpdateRoutines.Plugin.Base.ApplyUpdate;
using NordaZa.UpdateRoutines.Plugin.Base.Configuration;

namespace NordaZa.Update
{
    public class UpdateManager
    {
        private UpdateConfiguration _config;

        public UpdateManager(UpdateConfiguration config)
        {
            _config = config;
        }

        public bool UpdateReady()
        {
            DirectoryInfo downloadFolder = new DirectoryInfo(_config.DownloadFolder);

            // https://github.com/dotnet/runtime/issues/27276
            return downloadFolder.Exists && 
                   !downloadFolder.GetFiles("*.part").Any() && 
                   downloadFolder.GetFiles().Count() > 0;
        }

        internal void Revert()
        {
            // After the move the backup folder is gone, so the next launch will not revert again.
            Directory.Move(_config.BackupFolder, _config.ProgramFolder);
        }

        internal bool ShouldBeReverted()
        {
            DirectoryInfo backupFolder = new DirectoryInfo(_config.BackupFolder);
            DirectoryInfo programFolder = new DirectoryInfo(_config.ProgramFolder);

            return backupFolder.Exists &&
                   !programFolder.Exists;
        }
        
        public void ApplyUpdate()
        {
            ApplyUpdateFactory updateFactory = new ApplyUpdateFactory();
            foreach (IApplyUpdate plugin in updateFactory.Create(_config))
            {
                if (plugin.CanApplyUpdate())
                {
                    plugin.ApplyUpdate();
                    break;
                }
            }
        }

    }
}
