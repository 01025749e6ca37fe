/*
 * Options read by the Log constructor to choose which startup blocks to write and which additional
 * parameters to omit.
 */
using System.Collections.Generic;

namespace CytaLin.Models
{
    public sealed class LogInitializationOptions
    {
        public bool LogAppInformation { get; set; } = true;
        public bool LogSystemInformation { get; set; } = true;
        public ISet<string> ExcludedAdditionalParameters { get; } = new HashSet<string>();
    }
}
