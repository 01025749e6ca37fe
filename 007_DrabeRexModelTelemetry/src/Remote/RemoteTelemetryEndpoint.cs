/*
 * Builds signed HTTP requests for the telemetry server and turns its replies into
 * RemoteEndpointResponse objects. PrepareRequest picks the verb, adds the access token and client
 * headers, and signs either the form values or the JSON body with a lowercase MD5 hash in
 * x-abs-hash. One shared RestClient then runs the request, blocking or awaited. PrepareResponse
 * pulls the "meta" and "data" members out of the JSON reply as strings. The service passes Delay
 * to its retry-after header parsing.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using AlbeLix;
using AlbeLix.Helpers;
using AlbeLix.Models;
using AlbeLix.Models.Remote.Enums;
using AlbeLix.Models.Remote.Models;
using DrabeRex.Model.Telemetry.Remote.Enums;
using DrabeRex.Model.Telemetry.Remote.Interfaces;
using DrabeRex.Model.Telemetry.Remote.Models;
using RestSharp;
using RemoteEndpointRequest = DrabeRex.Model.Telemetry.Remote.Models.RemoteEndpointRequest;

namespace DrabeRex.Model.Telemetry.Remote;

public sealed class RemoteTelemetryEndpoint : IRemoteTelemetryEndpoint
{
    #region Private members

    private readonly string _token;
    private readonly AppInformation _appInformation;
    private readonly RestClient _client;
    private readonly string _hashExtension = "HASH_SALT_PLACEHOLDER";
    /// <summary>
    /// Lower bound for Delay in milliseconds: 30 * 1000 = 30000, i.e. 30 seconds.
    /// </summary>
    private readonly int _defaultDelay = 30 * 1000;

    #endregion

    #region Public properties

    public int Delay { get; private set; }

    #endregion

    #region Public methods

    public RemoteTelemetryEndpoint(AppInformation appInformation, string host, string token, int delay = -1)
    {
        Guard.ThrowIfNullOrWhitespace(host);
        Guard.ThrowIfNullOrWhitespace(token);
        _appInformation = appInformation;
        _token = token;
        _client = new RestClient(host);
        // Clamps the delay to at least the default: the default -1 and 10000 both become 30000,
        // while 45000 stays 45000.
        Delay = delay < _defaultDelay ? _defaultDelay : delay;
    }

    #endregion

    #region Public methods

    public async Task<RemoteEndpointResponse> RequestAsync(RemoteEndpointRequest request, RemoteRequestType remoteRequestType, CancellationToken cancellationToken)
    {
        PrepareRequest(request, remoteRequestType, out var restRequest);
        var restResponse = await _client.ExecuteAsync(restRequest, cancellationToken);
        return PrepareResponse(restResponse);
    }

    public RemoteEndpointResponse Request(RemoteEndpointRequest request, RemoteRequestType remoteRequestType)
    {
        PrepareRequest(request, remoteRequestType, out var restRequest);
        var restResponse = _client.Execute(restRequest);
        return PrepareResponse(restResponse);
    }

    #endregion

    #region Helpers

    private static RemoteEndpointResponse PrepareResponse(RestResponse restResponse)
    {
        var meta = string.Empty;
        var data = string.Empty;
        // An empty or whitespace body skips parsing and leaves meta and data as empty strings, so
        // the response still carries the status code and headers. So does a body that is not a
        // JSON object, such as an HTML error page.
        if (!string.IsNullOrWhiteSpace(restResponse.Content))
        {
            try
            {
                var jNode = System.Text.Json.Nodes.JsonNode.Parse(restResponse.Content);
                var metaNode = jNode["meta"];
                var dataNode = jNode["data"];
                // Each member is serialized back to JSON text, so callers get raw JSON strings rather
                // than typed objects.
                meta = metaNode is null ? string.Empty : JsonSerializer.Serialize(metaNode);
                data = dataNode is null ? string.Empty : JsonSerializer.Serialize(dataNode);
            }
            catch (Exception)
            {
                meta = string.Empty;
                data = string.Empty;
            }
            // An empty object or array, as in "meta": [], becomes an empty string.
            if (string.Equals(meta, "{}") || string.Equals(meta, "[]")) meta = string.Empty;
            if (string.Equals(data, "{}") || string.Equals(data, "[]")) data = string.Empty;
        }
        // Convert.ToInt32 yields the numeric status, e.g. Created becomes 201, which is the value
        // the service's status switch matches on.
        var remoteEndpointResponse = new RemoteEndpointResponse(Convert.ToInt32(restResponse.StatusCode), meta, data, restResponse.Headers);
        return remoteEndpointResponse;
    }

    private void PrepareRequest(RemoteEndpointRequest request, RemoteRequestType remoteRequestType, out RestRequest restRequest)
    {
        Guard.ThrowIfNull(request);
        // Only Post maps to POST; every other RemoteRequestType value is sent as GET.
        var method = remoteRequestType switch
        {
            RemoteRequestType.Post => RestSharp.Method.Post,
            _ => RestSharp.Method.Get
        };
        restRequest = new RestRequest(request.Route, method);
        string hash = null;
        restRequest.RequestFormat = DataFormat.Json;
        restRequest.AddQueryParameter("access_token", _token);
        restRequest.AddHeader("x-abs-tortetro-version", TorteTroInfo.VersionFormatted);
        restRequest.AddHeader("x-abs-tortetro-type", "dotnet");
        restRequest.AddHeader("x-abs-useragent", UserAgentHelper.CreateUserAgentHeaderValue(_appInformation));
        // Values take priority: when both Values and Payload are set, only the values are sent and
        // signed. With neither set, hash stays null and the guard below throws.
        if (request.Values != null)
        {
            var stringBuilder = new StringBuilder();
            foreach (var pair in request.Values)
            {
                // The signed text is key=value pairs joined by commas, in the same order the
                // parameters are added, e.g. "event_category=A,app_id=3". It is hashed together
                // with _hashExtension.
                if (stringBuilder.Length > 0) stringBuilder.Append(",");
                restRequest.AddParameter(pair.Key, pair.Value);
                stringBuilder.Append(pair.Key + "=" + pair.Value);
            }
            hash = HashHelper.CreateMd5Utf8String(stringBuilder + _hashExtension);
        }
        else if (request.Payload != null)
        {
            var json = JsonSerializer.Serialize(request.Payload);
            restRequest.AddStringBody(json, DataFormat.Json);
            hash = HashHelper.CreateMd5Utf8String(json + _hashExtension);
        }

        Guard.ThrowIfNull(hash);

        restRequest.AddHeader("x-abs-hash", hash?.ToLower());
    }

    #endregion
}
