/*
 * Talks to the registration service for two operations: checking whether an e-mail address is an
 * enabled newsletter subscriber (GET) and asking for an activation e-mail (POST). Each public
 * method checks its input, builds a RemoteEndpointRequest with a user-agent header (the endpoint
 * adds the access token), awaits the injected endpoint and hands the response to a private parser. The
 * newsletter parser maps status codes straight to statuses. The activation parser sends 201, 400,
 * 403 and 429 to meta parsers that deserialize the JSON meta and share ParseBaseMeta for
 * structural checks. Every path ends in a result object, never null.
 */
using AlbeLix;
using AlbeLix.Helpers;
using AlbeLix.Models;
using AlbeLix.Models.Remote.Enums;
using AlbeLix.Models.Remote.Interfaces;
using AlbeLix.Models.Remote.Models;
using CytaLin.Commons.Interfaces;
using PrinoTia.Model.Models;
using PrinoTia.Model.Registration.Remote.Enums;
using PrinoTia.Model.Registration.Remote.Interfaces;
using PrinoTia.Model.Registration.Remote.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace PrinoTia.Model.Registration.Remote
{
    public class RemoteRegistrationService : IRemoteRegistrationService
    {
        private readonly ICytaLin _log;
        private readonly IRemoteEndpoint<RemoteEndpointResponse> _remoteRegistrationEndpoint;

        /// <summary>
        /// {0} receives the e-mail after ApplyEncoding, so the address becomes a path segment of
        /// the route.
        /// </summary>
        internal const string _routeUserInNewsletter = "/newslettersubscribers/{0}/enabled";
        internal const string _routeSendActivationLink = @"/registrations";

        /// <summary>
        /// Shared by the four meta parsers as the Message when the response carries no meta text at
        /// all.
        /// </summary>
        private const string _metaWasNullOrEmptyMessage = "Meta-Element was null or empty.";

        public RemoteRegistrationService(ICytaLin log, IRemoteEndpoint<RemoteEndpointResponse> remoteRegistrationEndpoint)
        {
            _log = log;
            _remoteRegistrationEndpoint = remoteRegistrationEndpoint;
        }

        public async Task<IsUserInNewsletterResponse> IsUserInNewsletter(string eMail, AppInformation appInformation, CultureInfo cultureInfo, CancellationToken cancellationToken)
        {
            // A null, empty or blank e-mail throws before any request is made.
            Guard.ThrowIfNullOrWhitespace(eMail, nameof(eMail));

            Dictionary<string, string> headers = new Dictionary<string, string>();
            // Without app info the request still goes out, just without the user-agent header.
            if (appInformation != null) // optional to be in info -> we are in PrinoTia
                headers.Add("x-abs-useragent", UserAgentHelper.CreateUserAgentHeaderValue(appInformation));

            var remote = new RemoteEndpointRequest(string.Format(_routeUserInNewsletter, ApplyEncoding(eMail)), null, null, headers);
            var response = await _remoteRegistrationEndpoint.Request(_log, remote, RemoteRequestType.Get);
            var newsletterUserResponse = ParseIsUserInNewsletterResponse(response);

            return newsletterUserResponse;
        }

        /// <summary>
        /// All three arguments are required here because the user-agent header and every body
        /// parameter are read from them.
        /// </summary>
        public async Task<SendActivationLinkResponse> SendActivationLink(User user, AppInformation appInformation, CultureInfo cultureInfo, CancellationToken cancellationToken)
        {
            Guard.ThrowIfNull(user, nameof(user));
            Guard.ThrowIfNull(appInformation, nameof(appInformation));
            Guard.ThrowIfNull(cultureInfo, nameof(cultureInfo));

            var parameters = BuildParameters(user, appInformation, cultureInfo);
            var headers = new Dictionary<string, string>() { { "x-abs-useragent", UserAgentHelper.CreateUserAgentHeaderValue(appInformation) } };
            var remote = new RemoteEndpointRequest(_routeSendActivationLink, parameters, null, headers);
            var response = await _remoteRegistrationEndpoint.Request(_log, remote, RemoteRequestType.Post);
            var activationLinkResponse = ParseSendActivationLinkResponse(response);

            return activationLinkResponse;
        }

        private static string ApplyEncoding(string eMail)
        {
            eMail = Uri.EscapeDataString(eMail);
            return eMail;
        }

        private static IsUserInNewsletterResponse ParseIsUserInNewsletterResponse(RemoteEndpointResponse response)
        {
            IsUserInNewsletterResponse result;
            switch (response.ResponseCode)
            {
                case 200:
                    // A null result from the safe deserializer (missing or unreadable body) makes
                    // the null-conditional below false, so it counts as NotInNewsletter, the same
                    // as "enabled": false.
                    var foundUser = SerializationHelper.SafeJsonDeserializeFromString<IsUserInNewsletterResponseData>(response.Data);
                    if (foundUser?.Enabled == true)
                        result = new IsUserInNewsletterResponse(UserInNewsletterStatus.Ok);
                    else
                        result = new IsUserInNewsletterResponse(UserInNewsletterStatus.NotInNewsletter);
                    break;
                // An unknown address is reported the same way as a disabled subscription.
                case 404:
                    result = new IsUserInNewsletterResponse(UserInNewsletterStatus.NotInNewsletter);
                    break;
                case 403:
                    result = new IsUserInNewsletterResponse(UserInNewsletterStatus.InvalidAccessToken);
                    break;
                case 429:
                    result = new IsUserInNewsletterResponse(UserInNewsletterStatus.TooManyRequests);
                    break;
                case 500:
                    result = new IsUserInNewsletterResponse(UserInNewsletterStatus.ServerError);
                    break;
                // Any other code, including other 2xx codes, yields Unknown.
                default:
                    result = new IsUserInNewsletterResponse(UserInNewsletterStatus.Unknown);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Builds the POST body, whose keys are the service's field names. cultureInfo.ToString()
        /// gives the culture name, such as "de-DE", and the user's IxnoTec value is sent as the
        /// guid field.
        /// </summary>
        private static Dictionary<string, string> BuildParameters(User user, AppInformation appInformation, CultureInfo cultureInfo)
        {
            var newsletter = new Dictionary<string, string>()
            {
                { "language", cultureInfo.ToString() },
                { "user_email", user.Email },
                { "application_id", appInformation.AppId.ToString() },
                { "application_name", appInformation.AppName.ToString() },
                { "user_firstname", user.FirstName },
                { "user_lastname", user.LastName },
                { "promo_tag", appInformation.PromoTag },
                { "guid", user.IxnoTec }
            };

            return newsletter;
        }

        private static SendActivationLinkResponse ParseSendActivationLinkResponse(RemoteEndpointResponse response)
        {
            switch (response.ResponseCode)
            {
                case 201:
                    return ParseCreatedRequestMeta(response);
                case 400:
                    return ParseBadRequestMeta(response);
                case 403:
                    return ParseUnauthorizedMeta(response);
                case 429:
                    return ParseTooManyRequestsMeta(response);
                case 500:
                    // The raw meta text becomes the Message, so the server's reply is kept even
                    // though it is not parsed.
                    return new SendActivationLinkResponse(ActivationLinkStatus.ServerError, ActivationLinkErrorCode.Error, response.Meta, string.Empty, string.Empty, string.Empty);
                default:
                    // Unlisted codes get Unknown with code None and empty texts.
                    return new SendActivationLinkResponse(ActivationLinkStatus.Unknown, ActivationLinkErrorCode.None, string.Empty, string.Empty, string.Empty, string.Empty);
            }
        }

        private static SendActivationLinkResponse ParseCreatedRequestMeta(RemoteEndpointResponse endpointResponse)
        {
            var errorCode = ActivationLinkErrorCode.Error;
            if (string.IsNullOrWhiteSpace(endpointResponse.Meta))
                return new SendActivationLinkResponse(ActivationLinkStatus.ServerError, ActivationLinkErrorCode.None, _metaWasNullOrEmptyMessage, string.Empty, string.Empty, string.Empty);

            // JsonSerializer.Deserialize throws a JsonException on malformed meta text, unlike the
            // safe helper used for 400 replies.
            var responseMeta = JsonSerializer.Deserialize<ResponseMeta>(endpointResponse.Meta);
            var baseResponse = ParseBaseMeta(responseMeta, ref errorCode);

            if (baseResponse == null)
                baseResponse = new SendActivationLinkResponse(ActivationLinkStatus.ServerError, errorCode, responseMeta.Error.Message, responseMeta.Error.CustomerMessage, string.Empty, string.Empty);
            else // mostly right structure --> parse more info
            {
                // A 201 normally carries status true. ParseBaseMeta then returns its "status was
                // true" ServerError, which this branch replaces with the result of parsing Data.
                if (responseMeta.Status)
                    baseResponse = ParseCreatedRequestData(endpointResponse.Data);
            }

            return baseResponse;
        }

        /// <summary>
        /// Turns the 201 body into a Created result carrying the echoed e-mail and language. An
        /// empty body and an unreadable body each become a ServerError whose message says which
        /// case occurred.
        /// </summary>
        private static SendActivationLinkResponse ParseCreatedRequestData(string data)
        {
            if (string.IsNullOrWhiteSpace(data))
                return new SendActivationLinkResponse(ActivationLinkStatus.ServerError, ActivationLinkErrorCode.Error, "Received 201, but misses data.", string.Empty, string.Empty, string.Empty);

            var remoteResponseData = SerializationHelper.SafeJsonDeserializeFromString<SendActivationLinkResponseData>(data);
            if (remoteResponseData == null)
                return new SendActivationLinkResponse(ActivationLinkStatus.ServerError, ActivationLinkErrorCode.Error, "Received 201, but data could not be parsed.", string.Empty, string.Empty, string.Empty);

            return new SendActivationLinkResponse(ActivationLinkStatus.Created, ActivationLinkErrorCode.None, string.Empty, string.Empty, remoteResponseData.UserEmail, remoteResponseData.Language);
        }

        /// <summary>
        /// For 403, unless ParseBaseMeta reports a structural problem, the service's message,
        /// customer message and parsed error code are returned as InvalidAccessToken.
        /// </summary>
        private static SendActivationLinkResponse ParseUnauthorizedMeta(RemoteEndpointResponse endpointResponse)
        {
            var errorCode = ActivationLinkErrorCode.Error;
            if (string.IsNullOrWhiteSpace(endpointResponse.Meta))
                return new SendActivationLinkResponse(ActivationLinkStatus.ServerError, ActivationLinkErrorCode.None, _metaWasNullOrEmptyMessage, string.Empty, string.Empty, string.Empty);

            var responseMeta = JsonSerializer.Deserialize<ResponseMeta>(endpointResponse.Meta);
            var baseResponse = ParseBaseMeta(responseMeta, ref errorCode);

            if (baseResponse == null)
                baseResponse = new SendActivationLinkResponse(ActivationLinkStatus.InvalidAccessToken, errorCode, responseMeta.Error.Message, responseMeta.Error.CustomerMessage, string.Empty, string.Empty);

            return baseResponse;
        }

        /// <summary>
        /// For 429, unless ParseBaseMeta reports a structural problem, the service's messages are
        /// returned with status TooManyRequests.
        /// </summary>
        private static SendActivationLinkResponse ParseTooManyRequestsMeta(RemoteEndpointResponse endpointResponse)
        {
            var errorCode = ActivationLinkErrorCode.Error;
            if (string.IsNullOrWhiteSpace(endpointResponse.Meta))
                return new SendActivationLinkResponse(ActivationLinkStatus.ServerError, ActivationLinkErrorCode.None, _metaWasNullOrEmptyMessage, string.Empty, string.Empty, string.Empty);

            var responseMeta = JsonSerializer.Deserialize<ResponseMeta>(endpointResponse.Meta);
            var baseResponse = ParseBaseMeta(responseMeta, ref errorCode);

            if (baseResponse == null)
                baseResponse = new SendActivationLinkResponse(ActivationLinkStatus.TooManyRequests, ActivationLinkErrorCode.None, responseMeta.Error.Message, responseMeta.Error.CustomerMessage, string.Empty, string.Empty);

            return baseResponse;
        }

        /// <summary>
        /// For 400, the safe deserializer turns malformed meta into null, which ParseBaseMeta
        /// reports as "could not parse meta data."; otherwise the service's messages and code come
        /// back as InvalidInformation.
        /// </summary>
        private static SendActivationLinkResponse ParseBadRequestMeta(RemoteEndpointResponse endpointResponse)
        {
            var errorCode = ActivationLinkErrorCode.Error;
            if (string.IsNullOrWhiteSpace(endpointResponse.Meta))
                return new SendActivationLinkResponse(ActivationLinkStatus.ServerError, ActivationLinkErrorCode.None, _metaWasNullOrEmptyMessage, string.Empty, string.Empty, string.Empty);

            var responseMeta = SerializationHelper.SafeJsonDeserializeFromString<ResponseMeta>(endpointResponse.Meta);
            var baseResponse = ParseBaseMeta(responseMeta, ref errorCode);

            if (baseResponse == null)
                baseResponse = new SendActivationLinkResponse(ActivationLinkStatus.InvalidInformation, errorCode, responseMeta.Error.Message, responseMeta.Error.CustomerMessage, string.Empty, string.Empty);

            return baseResponse;
        }

        /// <summary>
        /// Shared check for error metas. It returns a finished ServerError when meta is null, when
        /// status is true or when Error is null, and InvalidInformation when the code is above the
        /// enum's largest value. It returns null when the caller should build its own result from
        /// Error. errorCode is only assigned once those first checks pass; if one fails early,
        /// callers keep their initial Error.
        /// </summary>
        private static SendActivationLinkResponse ParseBaseMeta(ResponseMeta responseMeta, ref ActivationLinkErrorCode errorCode)
        {
            if (responseMeta == null)
            {
                return new SendActivationLinkResponse(ActivationLinkStatus.ServerError, ActivationLinkErrorCode.None, "could not parse meta data.", string.Empty, string.Empty, string.Empty);
            }

            if (responseMeta.Status == true)
            {
                return new SendActivationLinkResponse(ActivationLinkStatus.ServerError, ActivationLinkErrorCode.None, "Status was true, but should be false.", string.Empty, string.Empty, string.Empty);
            }

            if (responseMeta.Error == null)
            {
                return new SendActivationLinkResponse(ActivationLinkStatus.ServerError, ActivationLinkErrorCode.None, "Error object was null.", string.Empty, string.Empty, string.Empty);
            }

            // Takes the largest defined member by numeric value on every call. For example, if
            // that member were 5, a received code of 6 would be rejected and 5 would pass.
            var maxCode = (int)Enum.GetValues(typeof(ActivationLinkErrorCode)).Cast<ActivationLinkErrorCode>().Max();
            errorCode = (ActivationLinkErrorCode)responseMeta.Error.Code;
            if ((int)errorCode > maxCode)
                return new SendActivationLinkResponse(ActivationLinkStatus.InvalidInformation, ActivationLinkErrorCode.None, "Invalid Code received.", string.Empty, string.Empty, string.Empty);

            return null; // error to parse for specific parse or use default handling
        }
    }
}
