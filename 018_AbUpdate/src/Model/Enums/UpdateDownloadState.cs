namespace AbUpdate.Model.Enums
{
    /// <summary>
    /// The steps of an update download. Both spellings the callers use for one step are the same value.
    /// </summary>
    public enum UpdateDownloadState
    {
        NoUpdate = 0,
        Initialized = 1,
        Initalized = Initialized,
        Querying = 2,
        WaitingForResponse = Querying,
        SelectingVersion = 3,
        SearchingDownloadCandidate = 4,
        StartingManualUpdate = 5,
        Downloading = 6,
        DownloadInProgress = Downloading,
        ValidatingChecksum = 7,
        Extracting = 8,
        ExtractionStarted = Extracting,
        Completed = 9,
        InstallationFinished = Completed,
        Failed = 10,
        Error = Failed,
        UpdateDownloaded = 11,
        DownloadFinished = UpdateDownloaded,
        StartingDownload = 12,
        WaitingAfterUpdateRequest = 13,
        DownloadCanceled = 14,
        ExtractionFinished = 15,
        InstallationStarted = 16
    }
}
