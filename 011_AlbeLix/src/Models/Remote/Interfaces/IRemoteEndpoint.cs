using System.Threading.Tasks;
using CytaLin.Commons.Interfaces;
using AlbeLix.Models.Remote.Enums;
using AlbeLix.Models.Remote.Models;

namespace AlbeLix.Models.Remote.Interfaces;

/// <summary>
/// T is the result type the endpoint produces from the response.
/// </summary>
public interface IRemoteEndpoint<T>
{
    /// <summary>
    /// Requests data from an endpoint. ICytaLin is used to log possible exceptions.
    /// </summary>
    /// <param name="log">ICytaLin instance to log exceptions.</param>
    /// <param name="request">RemoteClientRequest type. It follows a builder pattern to create a request.</param>
    /// <param name="remoteRequestType">RequestType enum for RemoteRequest method (GET/POST).</param>
    Task<T> Request(ICytaLin log, RemoteEndpointRequest request, RemoteRequestType remoteRequestType);
}
