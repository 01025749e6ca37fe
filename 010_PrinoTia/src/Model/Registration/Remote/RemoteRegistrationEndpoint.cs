/*
 * Builds and sends the registration service's RestSharp requests and hands each raw reply to
 * RemoteResponseParser. Request builds through BuildRestRequest with the token given at
 * construction and executes it on the one RestClient bound to the host. BuildRestRequest is
 * static, so a request can be built without a client.
 */
using System.Threading.Tasks;
using AlbeLix.Helpers;
using AlbeLix.Models.Remote;
using AlbeLix.Models.Remote.Enums;
using AlbeLix.Models.Remote.Interfaces;
using AlbeLix.Models.Remote.Models;
using CytaLin.Commons.Interfaces;
using RestSharp;

namespace PrinoTia.Model.Registration.Remote
{
    /// <summary>
    /// Sends the registration service's requests: the token as access_token query parameter, the
    /// request's values as form parameters, and its extra headers.
    /// </summary>
    public class RemoteRegistrationEndpoint : IRemoteEndpoint<RemoteEndpointResponse>
    {
        private readonly string _token;
        private readonly RestClient _client;

        public RemoteRegistrationEndpoint(string host, string token)
        {
            Guard.ThrowIfNullOrWhitespace(host);
            Guard.ThrowIfNullOrWhitespace(token);
            _token = token;
            _client = new RestClient(host);
        }

        public async Task<RemoteEndpointResponse> Request(ICytaLin log, RemoteEndpointRequest request, RemoteRequestType remoteRequestType)
        {
            var restRequest = BuildRestRequest(request, remoteRequestType, _token);
            // A transport failure is only logged: the response still goes to the parser, so the
            // caller gets a parsed result instead of an exception from here.
            var response = await _client.ExecuteAsync(restRequest);
            if (response.ErrorException != null)
                log?.Warn($"Registration request {request.Route} failed", response.ErrorException);

            return RemoteResponseParser.Parse(response);
        }

        internal static RestRequest BuildRestRequest(RemoteEndpointRequest request, RemoteRequestType remoteRequestType, string token)
        {
            Guard.ThrowIfNull(request);
            // Every type other than Post is sent as GET.
            var restRequest = new RestRequest(request.Route, remoteRequestType == RemoteRequestType.Post ? Method.Post : Method.Get);
            restRequest.AddQueryParameter("access_token", token);
            // A null header or value collection is skipped rather than failing the request.
            if (request.AdditionalHeaders != null)
            {
                foreach (var pair in request.AdditionalHeaders)
                    restRequest.AddHeader(pair.Key, pair.Value);
            }

            if (request.Values != null)
            {
                foreach (var pair in request.Values)
                    restRequest.AddParameter(pair.Key, pair.Value);
            }

            return restRequest;
        }
    }
}
