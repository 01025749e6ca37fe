using DrabeRex.Model.Telemetry.Local.Models;

namespace DrabeRex.Model.Telemetry.Local.Interfaces;

/// <summary>
/// Storage of the local telemetry container.
/// </summary>
public interface ILocalTelemetryEndpoint
{
    LocalTelemetryContainer Read();
    void Write(LocalTelemetryContainer data);
    void Delete();
}
