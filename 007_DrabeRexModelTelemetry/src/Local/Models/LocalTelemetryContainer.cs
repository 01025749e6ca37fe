/*
 * Holds the whole stored telemetry state: queued events, uuid, flow id, retry-after time and next
 * upload time. Only event data points are queued, each converted to a LocalTelemetryEventData. The
 * other members are plain setters.
 */
using System;
using System.Collections.Generic;
using DrabeRex.Model.Telemetry.Model;

namespace DrabeRex.Model.Telemetry.Local.Models;

/// <summary>
/// The locally stored telemetry state: queued events, anonymous id, flow id and the upload times.
/// </summary>
public class LocalTelemetryContainer
{
    public LocalTelemetryContainer(int flowId)
    {
        FlowId = flowId;
    }

    public List<LocalTelemetryEventData> LocalTelemetryEventData { get; set; } = new List<LocalTelemetryEventData>();
    public string Uuid { get; set; }
    public int FlowId { get; set; }
    public DateTime? RetryAfterDateTime { get; set; }
    public DateTime NextLocalUploadDateTime { get; set; }

    public void AddTelemetryDataPoint(TelemetryDataPointBase pointBase)
    {
        // Points of any other TelemetryDataPointBase subtype are dropped without notice. The list
        // is recreated when it is null, for example after it was set to null.
        if (pointBase is TelemetryEventDataPoint point)
            (LocalTelemetryEventData ??= new List<LocalTelemetryEventData>()).Add(new LocalTelemetryEventData(point));
    }

    public void RemoveAllData()
    {
        // Clears only the queued events. Uuid, flow id and both times are kept.
        LocalTelemetryEventData?.Clear();
    }

    public void SetRetryAfter(DateTime dateTime)
    {
        RetryAfterDateTime = dateTime;
    }

    public void SetNextLocalUploadDateTime(DateTime dateTime)
    {
        NextLocalUploadDateTime = dateTime;
    }
}
