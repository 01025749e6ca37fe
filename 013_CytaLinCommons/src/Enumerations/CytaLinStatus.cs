namespace CytaLin.Commons.Enumerations
{
    /// <summary>
    /// Lifecycle state of a logger backend.
    /// </summary>
    public enum CytaLinStatus
    {
        Uninitialized = 0,
        Starting,
        Started,
        ShuttingDown,
        Off
    }
}
