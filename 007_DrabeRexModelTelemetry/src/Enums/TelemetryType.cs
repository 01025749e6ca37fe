namespace DrabeRex.Model.Telemetry.Enums;

/// <summary>
/// Kind of a data point; its name is sent as telemetry_type.
/// </summary>
public enum TelemetryType
{
    Event
}
