/*
 * Declares access to the stored telemetry container: adding points, clearing or resetting it, and
 * the anonymous uuid. It offers three checks that can block an upload (the retry-after time, the
 * next upload time, and the flow id against a threshold) and setters for both times.
 */
using System;
using DrabeRex.Model.Telemetry.Local.Models;
using DrabeRex.Model.Telemetry.Model;

namespace DrabeRex.Model.Telemetry.Local.Interfaces;

/// <summary>
/// Local telemetry state: queued events, anonymous id and the upload blocks.
/// </summary>
public interface ILocalTelemetryService
{
    void AddTelemetryData(TelemetryDataPointBase telemetryDataPointBase);
    LocalTelemetryContainer GetTelemetryContainer();
    void ClearTelemetryContainerData();
    void ResetTelemetryContainer();
    string GetUuid();
    void SetUuid(string uuid);
    bool TelemetryCallBlockedByRetryAfterHeader();
    bool TelemetryCallBlockedByNextUploadDateTime();
    bool TelemetryCallBlockedByFlowId(int threshold);
    void SetRetryAfterDateTime(DateTime dateTime);
    void SetNextLocalUploadDateTime(DateTime dateTime);
}
