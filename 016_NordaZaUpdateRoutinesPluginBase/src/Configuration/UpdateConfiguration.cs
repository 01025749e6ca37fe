namespace NordaZa.UpdateRoutines.Plugin.Base.Configuration
{
    /// <summary>
    /// The launcher's folders and program, read from Launcher.cfg.
    /// </summary>
    public class UpdateConfiguration
    {
        public string DownloadFolder { get; set; }
        public string BackupFolder { get; set; }
        public string ProgramFolder { get; set; }
        public string ExecutablePath { get; set; }
        public string LaunchingExecutable { get; set; }
        public string LauncherFolder { get; set; }
    }
}
