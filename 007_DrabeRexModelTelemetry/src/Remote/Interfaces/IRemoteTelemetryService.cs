/*
 * Declares sending telemetry in two shapes, each with an async form taking a cancellation token
 * and a blocking form. One shape sends a single TelemetryDataPointBase, the other a list of stored
 * LocalTelemetryEventData as one batch. All four return a TelemetrySendResponse.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DrabeRex.Model.Telemetry.Local.Models;
using DrabeRex.Model.Telemetry.Model;
using DrabeRex.Model.Telemetry.Remote.Models;

namespace DrabeRex.Model.Telemetry.Remote.Interfaces;

/// <summary>
/// Sends single data points and stored batches.
/// </summary>
public interface IRemoteTelemetryService
{
    Task<TelemetrySendResponse> SendSingleTelemetryAsync(TelemetryDataPointBase pointBase, CancellationToken cancellationToken);
    TelemetrySendResponse SendSingleTelemetry(TelemetryDataPointBase pointBase);
    TelemetrySendResponse SendLocalTelemetryData(List<LocalTelemetryEventData> localTelemetryEventData);
    Task<TelemetrySendResponse> SendLocalTelemetryDataAsync(List<LocalTelemetryEventData> localTelemetryEventData, CancellationToken cancellationToken);
}
