/*
 * Result of one telemetry send: a status fixed at construction and an optional retry time, left
 * null by RemoteTelemetryService when the reply had no retry-after header.
 */
using System;
using DrabeRex.Model.Telemetry.Remote.Enums;

namespace DrabeRex.Model.Telemetry.Remote.Models;

public class TelemetrySendResponse
{
    public TelemetrySendStatus TelemetrySendStatus { get; private set; }
    public DateTime? RetryAfterDateTime { get; set; }

    public TelemetrySendResponse(TelemetrySendStatus status, DateTime? retryAfterDateTime = null)
    {
        TelemetrySendStatus = status;
        RetryAfterDateTime = retryAfterDateTime;
    }
}
