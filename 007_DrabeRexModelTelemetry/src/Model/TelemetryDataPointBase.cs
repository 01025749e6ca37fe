namespace DrabeRex.Model.Telemetry.Model;

/// <summary>
/// Base of every data point: the anonymous user id and the session id, filled in by the manager when blank.
/// </summary>
public abstract class TelemetryDataPointBase
{
    public string UserId { get; set; }

    public string SessionId { get; set; }
}
