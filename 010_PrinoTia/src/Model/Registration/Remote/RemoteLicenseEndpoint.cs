/*
 * Builds each request with the shared RemoteRegistrationEndpoint.BuildRestRequest and this
 * endpoint's token, sends it through one RestClient, and wraps the HTTP status together with the
 * body read as ValidityResponseDTO.
 */
using System.Threading.Tasks;
using AlbeLix.Helpers;
using AlbeLix.Models.Remote.Enums;
using AlbeLix.Models.Remote.Interfaces;
using AlbeLix.Models.Remote.Models;
using CytaLin.Commons.Interfaces;
using PrinoTia.Model.Registration.Remote.Models;
using RestSharp;

namespace PrinoTia.Model.Registration.Remote
{
    /// <summary>
    /// Sends the product licence service's requests and reads the whole reply as a validity body.
    /// </summary>
    public class RemoteLicenseEndpoint : IRemoteEndpoint<RemoteEndpointLicenseResponse>
    {
        private readonly string _token;
        private readonly RestClient _client;

        public RemoteLicenseEndpoint(string host, string token)
        {
            // Host and token must both be non-blank, or the guards throw at construction.
            Guard.ThrowIfNullOrWhitespace(host);
            Guard.ThrowIfNullOrWhitespace(token);
            _token = token;
            _client = new RestClient(host);
        }

        public async Task<RemoteEndpointLicenseResponse> Request(ICytaLin log, RemoteEndpointRequest request, RemoteRequestType remoteRequestType)
        {
            var restRequest = RemoteRegistrationEndpoint.BuildRestRequest(request, remoteRequestType, _token);
            var response = await _client.ExecuteAsync(restRequest);
            // A transport failure is only logged. The reply is still built from whatever status
            // and content RestSharp reports, and RemoteLicenseService maps that status.
            if (response.ErrorException != null)
                log?.Warn($"Licence request {request.Route} failed", response.ErrorException);

            return new RemoteEndpointLicenseResponse(response.StatusCode, SerializationHelper.SafeJsonDeserializeFromString<ValidityResponseDTO>(response.Content));
        }
    }
}
