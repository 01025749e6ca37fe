/*
 * Sends telemetry to the /telemetries route through an IRemoteTelemetryEndpoint and reports the
 * outcome as a TelemetrySendResponse. A single TelemetryEventDataPoint is validated and flattened
 * by BuildEventParameters into string values, which the endpoint sends as parameters and signs. A
 * stored batch of LocalTelemetryEventData goes as a JSON payload instead. Every reply passes
 * through ParseTelemetryStatus, which maps the HTTP status code and reads any retry-after header.
 * Each send has a blocking and an awaitable form with the same behaviour.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using AlbeLix.Helpers;
using AlbeLix.Models.Remote.Enums;
using AlbeLix.Models.Remote.Models;
using CytaLin.Commons.Interfaces;
using DrabeRex.Model.Helpers;
using DrabeRex.Model.Telemetry.Local.Models;
using DrabeRex.Model.Telemetry.Model;
using DrabeRex.Model.Telemetry.Remote.Enums;
using DrabeRex.Model.Telemetry.Remote.Interfaces;
using DrabeRex.Model.Telemetry.Remote.Models;
using RestSharp;
using RemoteEndpointRequest = DrabeRex.Model.Telemetry.Remote.Models.RemoteEndpointRequest;

namespace DrabeRex.Model.Telemetry.Remote;

public sealed class RemoteTelemetryService : IRemoteTelemetryService
{
    #region Private members

    private readonly IRemoteTelemetryEndpoint _remoteTelemetryEndpoint;
    private readonly ICytaLin _logger;
    private readonly string _routeTelemetry = "/telemetries";

    #endregion

    #region Public methods

    public RemoteTelemetryService(IRemoteTelemetryEndpoint remoteTelemetryEndpoint, ICytaLin logger)
    {
        _remoteTelemetryEndpoint = remoteTelemetryEndpoint;
        _logger = logger;
    }

    public async Task<TelemetrySendResponse> SendSingleTelemetryAsync(TelemetryDataPointBase pointBase, CancellationToken cancellationToken)
    {
        Guard.ThrowIfNull(pointBase);
        // Only event data points are sent. Any other subclass returns UnknownDataPointClass
        // without a request, while a null point throws.
        if (pointBase is TelemetryEventDataPoint point)
        {
            // Validation failures throw from Guard before any request is built, instead of
            // producing a status.
            Guard.ThrowIfNullOrWhitespace(point.EventCategory);
            Guard.ThrowIfNullOrWhitespace(point.EventAction);
            Guard.ThrowIfZeroOrLess(point.AppId);

            var parameters = BuildEventParameters(point);
            var remote = new RemoteEndpointRequest(_routeTelemetry, parameters);
            var response = await _remoteTelemetryEndpoint.RequestAsync(remote, RemoteRequestType.Post, cancellationToken);
            return ParseTelemetryStatus(response);
        }

        return new TelemetrySendResponse(TelemetrySendStatus.UnknownDataPointClass);
    }

    private static Dictionary<string, string> BuildEventParameters(TelemetryEventDataPoint point)
    {
        // These five keys are always sent; the optional keys below are added only when their value
        // is non-null.
        var parameters = new Dictionary<string, string>
        {
            { "telemetry_type", point.TelemetryType.ToString() },
            { "event_category", point.EventCategory },
            { "event_action", point.EventAction },
            { "app_id", point.AppId.ToString() },
            { "event_non_interaction", point.EventNonInteraction.ToString() }
        };
        if (point.EventLabel != null) parameters.Add("event_label", point.EventLabel);
        // A value within 0.01 of zero counts as unset and is omitted, so 0 and 0.005 are not sent
        // while 2.5 is sent as "2.5". The invariant culture keeps a dot as the decimal separator
        // on every locale.
        if (Math.Abs(point.EventValue) > 0.01)
            parameters.Add("event_value", point.EventValue.ToString(CultureInfo.InvariantCulture));
        if (point.EventDate != null) parameters.Add("event_date", point.EventDate);
        if (point.AppVersion != null) parameters.Add("app_version", point.AppVersion);
        if (point.AppPromoTag != null) parameters.Add("app_promo_tag", point.AppPromoTag);
        if (point.AppPurpose != null) parameters.Add("app_purpose", point.AppPurpose);
        // The user id is sent under the key u_uuid.
        if (point.UserId != null) parameters.Add("u_uuid", point.UserId);
        if (point.SessionId != null) parameters.Add("session_id", point.SessionId);

        return parameters;
    }

    private TelemetrySendResponse ParseTelemetryStatus(RemoteEndpointResponse response)
    {
        DateTime? retryAfter = null;
        // The retry time is only read when the header is present; otherwise RetryAfterDateTime
        // stays null.
        if (response.Headers.RetryAfterHeaderExists())
        {
            // The cast requires the injected endpoint to be a RemoteTelemetryEndpoint, and its
            // Delay is handed to the header parser; any other implementation throws
            // InvalidCastException here.
            retryAfter = response.Headers.GetRetryAfterHeaderValue(((RemoteTelemetryEndpoint)_remoteTelemetryEndpoint).Delay, _logger);
        }
        // Only 201 counts as Ok. Any code not listed, including 200, becomes GeneralServerError.
        var status = response.ResponseCode switch
        {
            201 => TelemetrySendStatus.Ok,
            400 => TelemetrySendStatus.InvalidInformation,
            403 => TelemetrySendStatus.InvalidAccess,
            429 => TelemetrySendStatus.TooManyRequests,
            500 => TelemetrySendStatus.InternalServerError,
            503 => TelemetrySendStatus.ServerMaintenance,
            _ => TelemetrySendStatus.GeneralServerError
        };

        return new TelemetrySendResponse(status, retryAfter);
    }

    public TelemetrySendResponse SendLocalTelemetryData(List<LocalTelemetryEventData> localTelemetryEventData)
    {
        Guard.ThrowIfNull(localTelemetryEventData);
        // The batch goes as Payload with Values null, so the endpoint sends it as a JSON body and
        // signs that body. An empty list is still posted.
        var remote = new RemoteEndpointRequest(_routeTelemetry, null, localTelemetryEventData);
        var response = _remoteTelemetryEndpoint.Request(remote, RemoteRequestType.Post);
        var remoteTelemetryResponse = ParseTelemetryStatus(response);
        return remoteTelemetryResponse;
    }

    public async Task<TelemetrySendResponse> SendLocalTelemetryDataAsync(List<LocalTelemetryEventData> localTelemetryEventData, CancellationToken cancellationToken)
    {
        Guard.ThrowIfNull(localTelemetryEventData);
        var remote = new RemoteEndpointRequest(_routeTelemetry, null, localTelemetryEventData);
        var response = await _remoteTelemetryEndpoint.RequestAsync(remote, RemoteRequestType.Post, cancellationToken);
        var remoteTelemetryResponse = ParseTelemetryStatus(response);
        return remoteTelemetryResponse;
    }

    /// <summary>
    /// Blocking counterpart of SendSingleTelemetryAsync, with the same validation, parameters and
    /// status mapping.
    /// </summary>
    public TelemetrySendResponse SendSingleTelemetry(TelemetryDataPointBase pointBase)
    {
        Guard.ThrowIfNull(pointBase);
        TelemetrySendResponse remoteTelemetryResponse;
        if (pointBase is TelemetryEventDataPoint point)
        {
            Guard.ThrowIfNullOrWhitespace(point.EventCategory);
            Guard.ThrowIfNullOrWhitespace(point.EventAction);
            Guard.ThrowIfZeroOrLess(point.AppId);
            var parameters = BuildEventParameters(point);
            var remote = new RemoteEndpointRequest(_routeTelemetry, parameters);
            var response = _remoteTelemetryEndpoint.Request(remote, RemoteRequestType.Post);
            remoteTelemetryResponse = ParseTelemetryStatus(response);
        }
        else
        {
            remoteTelemetryResponse = new TelemetrySendResponse(TelemetrySendStatus.UnknownDataPointClass);
        }

        return remoteTelemetryResponse;
    }

    #endregion
}
