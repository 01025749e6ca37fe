using System;
using AbUpdate.Model.Enums;

namespace AbUpdate.Model.Models
{
    /// <summary>
    /// The update server's answer: whether a newer version exists, its version, how it is applied and where it is.
    /// </summary>
    public class UpdateCheckResult
    {
        public bool IsUpdateAvailable { get; set; }
        public UpdateType UpdateType { get; set; }
        public double UpdateVersion { get; set; }
        public Uri UpdateUri { get; set; }
    }
}
