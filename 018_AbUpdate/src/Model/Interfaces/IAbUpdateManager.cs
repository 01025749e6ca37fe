/*
 * Contract for checking and retrieving updates, implemented by AbUpdateManager.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using AlbeLix.Models;
using AbUpdate.Model.Models;

namespace AbUpdate.Model.Interfaces
{
    /// <summary>
    /// Checks for an update and retrieves it.
    /// </summary>
    public interface IAbUpdateManager
    {
        Task<UpdateCheckResult> CheckForUpdateAsync(AppInformation appInformation, CultureInfo culture, bool isDebug);

        /// <summary>
        /// Progress is reported through onProgress as UpdateDownloadProgress steps.
        /// </summary>
        Task RetrieveUpdateAsync(AppInformation appInformation, CultureInfo culture, bool isDebug, Action<UpdateDownloadProgress> onProgress);
    }
}
