namespace EasyLineArt.Interfaces;

/// <summary>
/// Records analytics events.
/// </summary>
public interface ITelemetryService
{
    /// <summary>
    /// Categories come from TelemetryCategories; label and value are optional.
    /// </summary>
    void RecordEvent(string category, string action, string label = null, double value = 0d, bool nonInteractive = false);
}
