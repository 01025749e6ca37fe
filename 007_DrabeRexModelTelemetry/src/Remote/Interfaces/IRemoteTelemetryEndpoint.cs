/*
 * Declares the transport to the telemetry server: an asynchronous request with cancellation and a
 * blocking one. Both take a request and a RemoteRequestType and return a RemoteEndpointResponse.
 * The interface also exposes an integer Delay.
 */
using System.Threading;
using System.Threading.Tasks;
using AlbeLix.Models.Remote.Enums;
using AlbeLix.Models.Remote.Models;
using RemoteEndpointRequest = DrabeRex.Model.Telemetry.Remote.Models.RemoteEndpointRequest;

namespace DrabeRex.Model.Telemetry.Remote.Interfaces;

/// <summary>
/// Sends requests to the telemetry server.
/// </summary>
public interface IRemoteTelemetryEndpoint
{
    int Delay { get; }
    Task<RemoteEndpointResponse> RequestAsync(RemoteEndpointRequest request, RemoteRequestType remoteRequestType, CancellationToken cancellationToken);
    RemoteEndpointResponse Request(RemoteEndpointRequest request, RemoteRequestType remoteRequestType);
}
