using AbUpdate.Model.Enums;

namespace AbUpdate.Model.Models
{
    /// <summary>
    /// One step of an update download; while downloading, the bytes received and the total size (-1 when unknown).
    /// </summary>
    public class UpdateDownloadProgress
    {
        public UpdateDownloadProgress(UpdateDownloadState updateDownloadState, long downloadProgress = 0, long downloadSize = 0)
        {
            UpdateDownloadState = updateDownloadState;
            DownloadProgress = downloadProgress;
            DownloadSize = downloadSize;
        }

        public UpdateDownloadState UpdateDownloadState { get; }
        public long DownloadProgress { get; }
        public long DownloadSize { get; }
    }
}
