/*
 * Asks the licence server for the subscription of the configured app with the user's access token:
 * GET {licence host}/v1/subscriptionlicenses/{appId}, "Authorization: Bearer <access token>". A 2xx answer carries
 * {"active":bool,"licenseExp":date,"nextRenewal":date}; any other answer means no subscription.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;
using AlbeLix.Helpers;
using AlbeLix.Interfaces;
using CytaLin.Commons.Interfaces;
using CynoRia.Enums;
using CynoRia.Interfaces;
using CynoRia.Model;
using Duende.IdentityModel.Client;

namespace CynoRia.Services;

/// <summary>
/// Holds the subscription licence in memory and reports the connection state it gives.
/// </summary>
public class LicenseService : ILicenseService
{
    /// <summary>
    /// Case-insensitive matching lets the camelCase keys active, licenseExp and nextRenewal bind to
    /// the PascalCase properties of LicenseTokenResponse.
    /// </summary>
    private static readonly JsonSerializerOptions _jsonOptions = new() { PropertyNameCaseInsensitive = true };

    private readonly ICynoRiaManager _loginManager;
    private readonly HttpClient _httpClient;
    private readonly IAuthTokenService _authTokenService;
    private readonly InternetHelperAdapter _internetHelper;
    private readonly CynoRiaConfiguration _config;
    private readonly ICytaLin _log;
    /// <summary>
    /// Set only through SetEventHandler. While it is null, subscription-change notifications are
    /// skipped.
    /// </summary>
    private ICynoRiaEventHandler _eventHandler;
    /// <summary>
    /// Cached licence answer. GetOrRenewLicenseTokenAsync reuses it until IsLicenseExpired reports
    /// true, and ClearLicense drops it.
    /// </summary>
    private LicenseTokenResponse _licenseToken;

    public LicenseService(ICynoRiaManager loginManager, HttpClient licenseHttpClient, IAuthTokenService authTokenService,
        InternetHelperAdapter internetHelper, CynoRiaConfiguration config, ICytaLin log)
    {
        _loginManager = loginManager;
        _httpClient = licenseHttpClient;
        _authTokenService = authTokenService;
        _internetHelper = internetHelper;
        _config = config;
        _log = log;
    }

    public SubscriptionData SubscriptionData { get; private set; }

    /// <summary>
    /// An expiry at or before <paramref name="now"/> counts as expired.
    /// </summary>
    public static bool IsTokenExpired(DateTime expiry, DateTime now) => expiry <= now;

    public void ClearLicense()
    {
        _licenseToken = null;
        SubscriptionData = null;
    }

    public void SetEventHandler(ICynoRiaEventHandler eventHandler) => _eventHandler = eventHandler;

    public async Task<LicenseTokenResponse> GetOrRenewLicenseTokenAsync(TokenResponse token)
    {
        // A cached licence is returned without a request while neither its expiry nor its renewal
        // date has passed. Once either date passes, a new licence is fetched.
        if (_licenseToken != null && !IsLicenseExpired())
            return _licenseToken;

        // The URI is relative and resolved against the licence client's BaseAddress. For example,
        // app 1001 requests v1/subscriptionlicenses/1001.
        using var request = new HttpRequestMessage(HttpMethod.Get, $"v1/subscriptionlicenses/{_config.AppId}");
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token.AccessToken);
        using HttpResponseMessage response = await _httpClient.SendAsync(request);

        if (!response.IsSuccessStatusCode)
        {
            // The body is read only for this log line.
            _log?.Info($"No subscription licence: {(int)response.StatusCode} {await response.Content.ReadAsStringAsync()}");
            // A failed answer also drops any earlier cached licence and its SubscriptionData, so
            // IsLicenseExpired reports true afterwards.
            ClearLicense();
            SetConnectionState(ConnectionState.NoSubscription);
            return null;
        }

        // The cached token is replaced only on a 2xx answer.
        _licenseToken = JsonSerializer.Deserialize<LicenseTokenResponse>(await response.Content.ReadAsStringAsync(), _jsonOptions);
        // TokenIssuedDate is the local receive time in UTC, not a value sent by the server.
        SubscriptionData = new SubscriptionData
        {
            Active = _licenseToken.Active,
            LicenseExp = _licenseToken.LicenseExp,
            NextRenewal = _licenseToken.NextRenewal,
            TokenIssuedDate = DateTimeProvider.UtcNow
        };
        // The handler hears about the new data before the connection state changes, and only after
        // a successful answer.
        _eventHandler?.OnSubscriptionDataChanged(SubscriptionData);
        // A 2xx answer still gives NoSubscription when licenseExp or nextRenewal is not after now.
        // The token is returned either way.
        SetConnectionState(IsLicenseExpired() ? ConnectionState.NoSubscription : ConnectionState.Connected);

        return _licenseToken;
    }

    /// <summary>
    /// Without data, or when the licence or the renewal date has passed.
    /// </summary>
    public bool IsLicenseExpired()
    {
        DateTime now = DateTimeProvider.UtcNow;
        // Both dates are compared with the same UTC now. Because IsTokenExpired uses <=, a
        // LicenseExp in the future with a NextRenewal equal to now still counts as expired.
        return SubscriptionData == null || IsTokenExpired(SubscriptionData.LicenseExp, now) || IsTokenExpired(SubscriptionData.NextRenewal, now);
    }

    public async Task<LicenseTokenResponse> VerifyUserConnectivityAndAccessAsync()
    {
        // Probes the checkAvailability path relative to the licence host first. Any status without
        // the Online flag returns null before a token is requested.
        OnlineStatus status = await _internetHelper.CheckServiceStatus(false, null, new Uri(_httpClient.BaseAddress, "checkAvailability").ToString());
        if (!status.HasFlag(OnlineStatus.Online))
        {
            _log?.Warn($"Licence server is not available: {status}");
            return null;
        }

        return await VerifyUserAccessAsync();
    }

    public async Task<LicenseTokenResponse> VerifyUserAccessAsync()
    {
        // Without an access token the result is null and the licence server is not contacted.
        TokenResponse token = await _authTokenService.GetOrRenewAccessTokenAsync();
        return token == null ? null : await GetOrRenewLicenseTokenAsync(token);
    }

    /// <summary>
    /// Only a manager that also implements ICynoRiaManagerInternal receives the state. For any
    /// other manager the call does nothing.
    /// </summary>
    private void SetConnectionState(ConnectionState state) => (_loginManager as ICynoRiaManagerInternal)?.SetConnectionState(state);
}
