/*
 * Builds a licence request from a route template, the program's id and name, and a user agent
 * header, then sends it through RemoteLicenseEndpoint and turns the reply into a LicenseResponse.
 * Activation, sent as POST, and validity, sent as GET, differ only in route and request type.
 * GetStatus maps the HTTP status to a licence status.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AlbeLix.Helpers;
using AlbeLix.Models;
using AlbeLix.Models.Remote.Enums;
using AlbeLix.Models.Remote.Models;
using CytaLin.Commons.Interfaces;
using PrinoTia.Model.Registration.Remote.Enums;
using PrinoTia.Model.Registration.Remote.Models;

namespace PrinoTia.Model.Registration.Remote
{
    /// <summary>
    /// Activates and checks product licence keys. The reply's HTTP status gives the licence status;
    /// a reply without connection (status 0) is Unknown.
    /// </summary>
    public class RemoteLicenseService
    {
        /// <summary>
        /// {0} takes the escaped key: "AB/12" becomes "AB%2F12/activations", so the key stays one
        /// path segment.
        /// </summary>
        private const string _routeActivation = "{0}/activations";
        private const string _routeValidity = "{0}/validity";

        private readonly ICytaLin _log;
        private readonly RemoteLicenseEndpoint _endpoint;

        public RemoteLicenseService(ICytaLin log, RemoteLicenseEndpoint endpoint)
        {
            _log = log;
            _endpoint = Guard.ThrowIfNull(endpoint);
        }

        public Task<LicenseResponse> ActivateLicense(string licenseKey, AppInformation appInformation)
            => Send(_routeActivation, licenseKey, appInformation, RemoteRequestType.Post);

        public Task<LicenseResponse> ValidateLicense(string licenseKey, AppInformation appInformation)
            => Send(_routeValidity, licenseKey, appInformation, RemoteRequestType.Get);

        private async Task<LicenseResponse> Send(string route, string licenseKey, AppInformation appInformation, RemoteRequestType type)
        {
            // A blank key or missing program information throws before any request is made.
            Guard.ThrowIfNullOrWhitespace(licenseKey);
            Guard.ThrowIfNull(appInformation);

            var values = new Dictionary<string, string>
            {
                { "application_id", appInformation.AppId.ToString() },
                { "application_name", appInformation.AppName }
            };
            var headers = new Dictionary<string, string> { { "x-abs-useragent", UserAgentHelper.CreateUserAgentHeaderValue(appInformation) } };
            var request = new RemoteEndpointRequest(string.Format(route, Uri.EscapeDataString(licenseKey)), values, null, headers);
            var response = await _endpoint.Request(_log, request, type);

            var error = response.Content?.Meta?.Error;
            // Without an error in the meta, the customer message is empty and the technical
            // message falls back to the status, such as "HTTP 404".
            return new LicenseResponse(GetStatus(response), error?.CustomerMessage ?? string.Empty, response.Content, error?.Message ?? $"HTTP {response.ResponseCode}");
        }

        private static LicenseStatus GetStatus(RemoteEndpointLicenseResponse response)
        {
            switch (response.ResponseCode)
            {
                case 200:
                case 201:
                    // A success code alone isn't enough: the meta must report status true,
                    // otherwise the reply counts as ServerError.
                    return response.Content?.Meta?.Status == true ? LicenseStatus.Activated : LicenseStatus.ServerError;
                case 401:
                case 403:
                    return LicenseStatus.InvalidAccessToken;
                case 404:
                // 404 and 406 both map to NotAcceptable.
                case 406:
                    return LicenseStatus.NotAcceptable;
                case 409:
                    return LicenseStatus.CampaignInactiveOrTooManyActivations;
                case 410:
                    return LicenseStatus.CampaignOrLicenseExpired;
                default:
                    // Any other code of 500 or more is ServerError, and everything else, such as
                    // 0, 400 or 429, is Unknown. RegistrationManager.IsLicenseValid treats both
                    // alike and falls back to the stored expiry.
                    return response.ResponseCode >= 500 ? LicenseStatus.ServerError : LicenseStatus.Unknown;
            }
        }
    }
}
