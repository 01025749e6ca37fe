using System.IO;
using AlbeLix.Helpers;
using AlbeLix.Models;
using CytaLin.Commons.Interfaces;

namespace AbUpdate
{
    /// <summary>
    /// The update host, its access token and the folder NordaZa applies downloaded updates from.
    /// </summary>
    public static class AbUpdateFacade
    {
        public static string RemoteUpdateHost { get; set; } = RemoteHostSetting.Resolve("https://update.vendor.example");

        public static string UpdateToken { get; set; } = "<UPDATE_ACCESS_TOKEN>";

        /// <summary>
        /// NordaZa's Download folder. Without an install entry the program is taken to run in NordaZa's Program folder.
        /// </summary>
        public static string GetDownloadDirectory(AppInformation appInfo, ICytaLin log = null)
        {
            var nordaZaFolder = ApplicationPathHelper.GetNordaZaPath(appInfo, false, log) ??
                                Directory.GetParent(ApplicationPathHelper.GetApplicationPath().TrimEnd(Path.DirectorySeparatorChar)).FullName;
            return Path.Combine(nordaZaFolder, "Download");
        }
    }
}
