namespace DrabeRex.Model.Telemetry.Remote.Enums;

/// <summary>
/// Outcome of a telemetry send or of the checks before it.
/// </summary>
public enum TelemetrySendStatus
{
    Ok,
    NoData,
    BlockedByFlowId,
    BlockedByNextUploadDateTime,
    TooManyRequests,
    InvalidInformation,
    InvalidAccess,
    InternalServerError,
    ServerMaintenance,
    GeneralServerError,
    UnknownDataPointClass,
    LocalException
}
