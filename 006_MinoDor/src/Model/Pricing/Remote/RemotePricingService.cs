/*
 * Fetches product and offer price information from a remote data service through a lazily built
 * singleton. InitializeService must run before Instance is read; until then _lazyInstance is null
 * and reading Instance throws NullReferenceException. Calling InitializeService again replaces the
 * Lazy, so the next Instance read builds a new service with the new logger. Each Get method sends
 * a GET request with a user-agent header, deserializes the body, then maps the HTTP status code
 * onto a PriceStatus while keeping whatever body data parsed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using AlbeLix.Helpers;
using AlbeLix.Models;
using AlbeLix.Models.Remote.Enums;
using AlbeLix.Models.Remote.Interfaces;
using AlbeLix.Models.Remote.Models;
using MinoDor.Model.Pricing.Remote.Enums;
using MinoDor.Model.Pricing.Remote.Interfaces;
using MinoDor.Model.Pricing.Remote.Models;
using CytaLin.Commons.Interfaces;

namespace MinoDor.Model.Pricing.Remote
{
    public sealed class RemotePricingService : IRemotePricingService
    {
        private readonly string _remoteLicenseHost = RemoteHostSetting.Resolve("https://datahub.vendor.example/v1/");
        /// <summary>
        /// Route templates take the AppId: AppId 42 gives "products/42" and
        /// "offers/inappadbuydiscount42".
        /// </summary>
        private readonly string _routePriceInformation = "products/{0}";
        private readonly string _routeOfferPriceInformation = "offers/inappadbuydiscount{0}";
        /// <summary>
        /// The same access token is given to the endpoint constructor and to every request.
        /// </summary>
        private readonly string _priceInformationAccessToken = "<PRICE_INFORMATION_ACCESS_TOKEN>";

        /// <summary>
        /// A Lazy built from a factory defaults to ExecutionAndPublication, so concurrent first
        /// reads of Instance still run the constructor only once.
        /// </summary>
        private static Lazy<RemotePricingService> _lazyInstance;
        public static RemotePricingService Instance => _lazyInstance.Value;

        private readonly ICytaLin _log;

        private readonly IRemoteEndpoint<RemoteEndpointResponse> _remotePriceEndpoint;

        /// <summary>
        /// Case-insensitive matching lets JSON keys such as "product" bind to Product.
        /// </summary>
        private readonly JsonSerializerOptions _jsonSerializerOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

        /// <summary>
        /// Private, so instances come only through InitializeService and the Lazy factory.
        /// </summary>
        private RemotePricingService(ICytaLin log)
        {
            _log = log;
            _remotePriceEndpoint = new RemotePricingEndpoint(_remoteLicenseHost, _priceInformationAccessToken);
        }

        public static void InitializeService(ICytaLin log)
        {
            Guard.ThrowIfNull(log);
            // The factory captures log, and the service is constructed on the first Instance read,
            // not here.
            _lazyInstance = new Lazy<RemotePricingService>(() => new RemotePricingService(log));
        }

        public async Task<PriceInformationResponse> GetPriceInformationAsync(AppInformation appInformation)
        {
            Guard.ThrowIfNull(appInformation);
            Guard.ThrowIfZeroOrLess(appInformation.AppId);

            // The user-agent header is rebuilt from the given app information on every call.
            var headers = new Dictionary<string, string>
            {
                {"x-abs-useragent", UserAgentHelper.CreateUserAgentHeaderValue(appInformation)}
            };

            var request = new RemoteEndpointRequest(string.Format(_routePriceInformation, appInformation.AppId), null, _priceInformationAccessToken, headers);

            // The raw response, including non-200 codes, goes to the parser, which decides the
            // status.
            var response = await _remotePriceEndpoint.Request(_log, request, RemoteRequestType.Get);
            return ParsePriceResponse(response);
        }

        public async Task<OfferPriceInformationResponse> GetOfferPriceInformationAsync(AppInformation appInformation)
        {
            Guard.ThrowIfNull(appInformation);
            Guard.ThrowIfZeroOrLess(appInformation.AppId);

            var headers = new Dictionary<string, string>
            {
                {"x-abs-useragent", UserAgentHelper.CreateUserAgentHeaderValue(appInformation)}
            };

            var request = new RemoteEndpointRequest(string.Format(_routeOfferPriceInformation, appInformation.AppId), null, _priceInformationAccessToken, headers);

            var response = await _remotePriceEndpoint.Request(_log, request, RemoteRequestType.Get);
            // The AppId is passed along so the offer response records which app it belongs to.
            return ParseOfferPriceResponse(appInformation.AppId, response);
        }

        /// <summary>
        /// Deserializes before looking at the status code, so a parseable error body still delivers
        /// its price info. Any exception, such as invalid JSON or null Data, ends in the catch and
        /// yields ServerError with no info and no plus version.
        /// </summary>
        private PriceInformationResponse ParsePriceResponse(RemoteEndpointResponse response)
        {
            try
            {
                var responseData = JsonSerializer.Deserialize<PriceInformationResponseData>(response.Data, _jsonSerializerOptions);
                var licenseTypePriceInfo = responseData?.Product?.LicenseTypePriceInfo;
                // Requires the exact, case-sensitive tag "hasPlusVersion". A missing product or
                // tag list yields false.
                var hasPlusVersion = responseData?.Product?.AdditionalTags?.Any(tag => tag.Equals("hasPlusVersion")) ?? false;

                // Maps 200 to Ready, 403 to Unauthorized, 404 to ProductNotFound, 429 to
                // TooManyRequests and 503 to ServerMaintenance. Every other code, for example 401
                // or 502, falls to default as ServerError.
                switch (response.ResponseCode)
                {
                    case 200:
                        return new PriceInformationResponse(PriceStatus.Ready, licenseTypePriceInfo, hasPlusVersion);
                    case 403:
                        _log?.Warn("Retrieving price information failed (Unauthorized)");
                        return new PriceInformationResponse(PriceStatus.Unauthorized, licenseTypePriceInfo, hasPlusVersion);
                    case 404:
                        _log?.Warn("Retrieving price information failed (Product not found)");
                        return new PriceInformationResponse(PriceStatus.ProductNotFound, licenseTypePriceInfo, hasPlusVersion);
                    case 429:
                        _log?.Warn("Retrieving price information failed (Too many requests)");
                        return new PriceInformationResponse(PriceStatus.TooManyRequests, licenseTypePriceInfo, hasPlusVersion);
                    case 503:
                        _log?.Warn("Retrieving price information failed (Server maintenance)");
                        return new PriceInformationResponse(PriceStatus.ServerMaintenance, licenseTypePriceInfo, hasPlusVersion);
                    case 500:
                    // 500 shares the default branch, so it is logged as an error, not a warning.
                    default:
                        _log?.Error("Error while retrieving price information");
                        return new PriceInformationResponse(PriceStatus.ServerError, licenseTypePriceInfo, hasPlusVersion);
                }
            }
            catch (Exception e)
            {
                _log?.Error("Error while parsing price response", e);
                return new PriceInformationResponse(PriceStatus.ServerError, null, false);
            }
        }

        /// <summary>
        /// Same status mapping as ParsePriceResponse, but it keeps the whole deserialized offer
        /// data and tags every result with appId.
        /// </summary>
        private OfferPriceInformationResponse ParseOfferPriceResponse(int appId, RemoteEndpointResponse response)
        {
            try
            {
                var responseData = JsonSerializer.Deserialize<OfferPriceInformationResponseData>(response.Data, _jsonSerializerOptions);

                switch (response.ResponseCode)
                {
                    case 200:
                        return new OfferPriceInformationResponse(appId, PriceStatus.Ready, responseData);
                    case 403:
                        _log?.Warn("Retrieving offer price information failed (Unauthorized)");
                        return new OfferPriceInformationResponse(appId, PriceStatus.Unauthorized, responseData);
                    case 404:
                        _log?.Warn("Retrieving price information failed (Product not found)");
                        return new OfferPriceInformationResponse(appId, PriceStatus.ProductNotFound, responseData);
                    case 429:
                        _log?.Warn("Retrieving price information failed (Too many requests)");
                        return new OfferPriceInformationResponse(appId, PriceStatus.TooManyRequests, responseData);
                    case 503:
                        _log?.Warn("Retrieving price information failed (Server maintenance)");
                        return new OfferPriceInformationResponse(appId, PriceStatus.ServerMaintenance, responseData);
                    case 500:
                    default:
                        // Unlike the price parser, this log line includes the status code and the
                        // raw body to aid diagnosis.
                        _log?.Error($"Error while retrieving price information ({response.ResponseCode} - {response.Data})");
                        return new OfferPriceInformationResponse(appId, PriceStatus.ServerError, responseData);
                }
            }
            catch (Exception e)
            {
                _log?.Error("Error while parsing price response", e);
                // A parse failure still returns an object carrying the appId, with ServerError and
                // null data.
                return new OfferPriceInformationResponse(appId, PriceStatus.ServerError, null);
            }
        }
    }
}
