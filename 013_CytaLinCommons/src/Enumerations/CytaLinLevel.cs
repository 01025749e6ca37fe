namespace CytaLin.Commons.Enumerations
{
    /// <summary>
    /// Log levels; the numeric values are the thresholds the backend compares against.
    /// </summary>
    public enum CytaLinLevel
    {
        All = 1000,
        Debug = 2000,
        Info = 3000,
        Warn = 4000,
        Error = 5000,
        Fatal = 6000,
        Off = 7000
    }
}
