/*
 * Sends pricing requests to a remote host through RestSharp and returns what RemoteResponseParser
 * makes of the raw response. The constructor rejects a blank host or token and builds one
 * RestClient, which every call reuses. Request maps the request type to an HTTP method and uses
 * the route given in the request. It adds the token as an access_token query parameter, two fixed
 * version headers, then any extra headers and values before awaiting the call.
 */
using AlbeLix.Helpers;
using AlbeLix.Models.Remote;
using AlbeLix.Models.Remote.Interfaces;
using AlbeLix.Models.Remote.Models;
using AlbeLix.Models.Remote.Enums;
using CytaLin.Commons.Interfaces;
using RestSharp;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MinoDor.Model.Pricing.Remote
{
    public class RemotePricingEndpoint : IRemoteEndpoint<RemoteEndpointResponse>
    {
        private readonly string _host;
        private readonly string _token;
        private readonly RestClient _client;
        public RemotePricingEndpoint(string host, string token)
        {
            Guard.ThrowIfNullOrWhitespace(host, nameof(host));
            Guard.ThrowIfNullOrWhitespace(token, nameof(token));
            _host = host;
            _token = token;
            _client = new RestClient(host);

        }
        public async Task<RemoteEndpointResponse> Request(ICytaLin log, RemoteEndpointRequest request, RemoteRequestType remoteRequestType)
        {
            Guard.ThrowIfNull(request, nameof(request));
            var requestMethod = Method.Get;
            // Any request type other than Get or Post falls back to GET.
            switch (remoteRequestType)
            {
                case RemoteRequestType.Get:
                    requestMethod = Method.Get;
                    break;
                case RemoteRequestType.Post:
                    requestMethod = Method.Post;
                    break;
            }
            var restRequest = new RestRequest(request.Route, requestMethod);
            restRequest.AddQueryParameter("access_token", _token);
            // Both headers are sent on every request, before caller headers, so a caller header
            // with the same name is added alongside them.
            restRequest.AddHeader("x-abs-tortetro-version", AlbeLix.TorteTroInfo.VersionFormatted);
            restRequest.AddHeader("x-abs-tortetro-type", "dotnet");
            if (request.AdditionalHeaders != null)
            {
                foreach (var pair in request.AdditionalHeaders)
                {
                    restRequest.AddHeader(pair.Key, pair.Value);
                }
            }
            if (request.Values != null)
            {
                foreach (var parameter in request.Values)
                {
                    restRequest.AddParameter(parameter.Key, parameter.Value);
                }
            }
            // Nothing here cancels this source, so the call ends only when the client returns.
            var cancellationTokenSource = new CancellationTokenSource();
            var response = await _client.ExecuteAsync(restRequest, cancellationTokenSource.Token);
            // Status and body handling is left to RemoteResponseParser; its result is returned
            // unchanged.
            return RemoteResponseParser.Parse(response);
        }
    }
}
