/*
 * Turns a RemoteEndpointRequest into a RestSharp request against the update host and hands the raw
 * response to RemoteResponseParser. One RestClient is created per endpoint and reused for every
 * request.
 */
using System.Threading.Tasks;
using AlbeLix.Helpers;
using AlbeLix.Models;
using AlbeLix.Models.Remote;
using AlbeLix.Models.Remote.Enums;
using AlbeLix.Models.Remote.Interfaces;
using AlbeLix.Models.Remote.Models;
using CytaLin.Commons.Interfaces;
using RestSharp;

namespace AbUpdate.Model.Remote
{
    /// <summary>
    /// Sends requests to the update server with the access token and the app's user agent.
    /// </summary>
    public class RemoteUpdateEndpoint : IRemoteEndpoint<RemoteEndpointResponse>
    {
        private readonly AppInformation _appInformation;
        private readonly ICytaLin _log;
        private readonly string _token;
        private readonly RestClient _client;

        public RemoteUpdateEndpoint(AppInformation appInformation, ICytaLin log, string host, string token)
        {
            _appInformation = appInformation;
            _log = log;
            _token = token;
            _client = new RestClient(host);
        }

        public async Task<RemoteEndpointResponse> Request(ICytaLin log, RemoteEndpointRequest request, RemoteRequestType remoteRequestType)
        {
            Guard.ThrowIfNull(request);
            // Only RemoteRequestType.Post sends a POST; every other request type becomes a GET.
            var restRequest = new RestRequest(request.Route, remoteRequestType == RemoteRequestType.Post ? Method.Post : Method.Get);
            // The token is sent as the access_token query parameter on every request, GET or POST
            // alike.
            restRequest.AddQueryParameter("access_token", _token);
            restRequest.AddHeader(UserAgentHelper.XUserAgentHeader, UserAgentHelper.CreateUserAgentHeaderValue(_appInformation));
            if (request.Values != null)
            {
                foreach (var parameter in request.Values)
                {
                    // RestSharp places these in the query string for a GET and in the form body
                    // for a POST.
                    restRequest.AddParameter(parameter.Key, parameter.Value);
                }
            }

            var response = await _client.ExecuteAsync(restRequest);
            (log ?? _log)?.Debug($"Update server answered {request.Route} with {(int)response.StatusCode}");
            return RemoteResponseParser.Parse(response);
        }
    }
}
