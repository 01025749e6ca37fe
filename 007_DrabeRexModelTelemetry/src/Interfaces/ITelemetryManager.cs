/*
 * Declares the telemetry manager. It sends one data point, either asynchronously with cancellation
 * or blocking, and queues points locally. It sends or resets the stored batch, counts stored
 * entries and sets the flow-id threshold. Each send reports its outcome as a TelemetrySendStatus.
 */
using System.Threading;
using System.Threading.Tasks;
using DrabeRex.Model.Telemetry.Model;
using DrabeRex.Model.Telemetry.Remote.Enums;

namespace DrabeRex.Model.Telemetry.Interfaces;

/// <summary>
/// Decides whether data points and stored batches may be sent and sends them.
/// </summary>
public interface ITelemetryManager
{
    Task<TelemetrySendStatus> SendTelemetryDataPointAsync(TelemetryDataPointBase pointBase, CancellationToken cancellationToken);
    TelemetrySendStatus SendTelemetryDataPoint(TelemetryDataPointBase pointBase);
    void AddLocalTelemetryDataPoint(TelemetryDataPointBase pointBase);
    Task<TelemetrySendStatus> SendLocalTelemetryAsync(CancellationToken cancellationToken);
    TelemetrySendStatus SendLocalTelemetry(bool force = false);
    void ResetLocalTelemetry();
    int GetTelemetryEntryCount();
    void SetFlowIdThreshold(int threshold);
}
