/*
 * Obtains, caches, renews and revokes OAuth tokens through IdentityModel's HttpClient extensions
 * on the auth client taken from configuration. The last token response and the time it arrived are
 * kept in memory, and IsTokenInvalid uses them to decide when GetOrRenewAccessTokenAsync must
 * refresh. Refresh tokens are read from and written to the local login record for the configured
 * app id, so a stored session can be resumed. On a failed renewal or a logout it pushes
 * Disconnected to the manager through ICynoRiaManagerInternal.
 */
using AlbeLix.Helpers;
using CytaLin.Commons.Interfaces;
using CynoRia.Enums;
using CynoRia.Interfaces;
using CynoRia.Model;
using Duende.IdentityModel.Client;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace CynoRia.Services
{
    public class AuthTokenService : IAuthTokenService
    {
        private const string _logOutEndpoint = "revocation";

        private readonly ICynoRiaManager _loginManager;
        private readonly ICytaLin _log;
        private readonly ILocalLoginService _localLoginService;
        private readonly ICynoRiaConfiguration _config;
        private readonly HttpClient _httpClient;

        private readonly string _clientId;
        private readonly string _clientSecret;
        private readonly string _grantType;
        private readonly string _scope;

        /// <summary>
        /// Cached response. Password login and refresh set it; logout and a failed renewal clear
        /// it.
        /// </summary>
        private TokenResponse _tokenResponse;
        private DateTime _lastTokenReceived;
        /// <summary>
        /// Tokens count as expired this many seconds before their stated lifetime ends.
        /// </summary>
        private const int _toleranceSeconds = 61;

        public AuthTokenService(ICynoRiaManager loginManager, ICytaLin log, ILocalLoginService localLoginService, ICynoRiaConfiguration config)
        {
            _log = log;
            _loginManager = loginManager;
            _localLoginService = localLoginService;
            _config = config;
            _httpClient = _config.AuthHttpClient;
            _clientId = _config.ClientId;
            _clientSecret = _config.ClientSecret;
            _grantType = _config.GrantType;
            _scope = _config.Scope;
        }

        public async Task<TokenResponse> GetAccessTokenAsync(string username, string password)
        {
            var request = new PasswordTokenRequest
            {
                GrantType = _grantType,
                ClientId = _clientId,
                Scope = _scope,
                ClientSecret = _clientSecret,
                UserName = username,
                Password = password
            };

            // The response is cached before the error check. On error null is returned and
            // _lastTokenReceived keeps its old value. The refresh token is not stored here; the
            // manager's LoginAsync persists it.
            _tokenResponse = await _httpClient.RequestPasswordTokenAsync(request);

            if (_tokenResponse.IsError)
            {
                _log?.Error($"Login Error: {_tokenResponse.ErrorDescription}");
                return null;
            }

            _log?.Info("Login was successful");
            _lastTokenReceived = DateTimeProvider.UtcNow;

            return _tokenResponse;
        }

        public async Task<TokenResponse> GetOrRenewAccessTokenAsync()
        {
            // Refreshing uses the stored refresh token, not the one in memory, so a session
            // persisted earlier can be resumed.
            if (_tokenResponse == null || IsTokenInvalid())
            {
                string refreshToken = LoadRefreshToken();
                // If the manager does not implement ICynoRiaManagerInternal, the state updates
                // below are skipped.
                var connectionStateSetter = _loginManager as ICynoRiaManagerInternal;

                if (refreshToken != null)
                {
                    // A failed refresh returns null, which also clears the cached response.
                    _tokenResponse = await RefreshTokenAsync(refreshToken);
                    if (_tokenResponse == null)
                    {
                        // set as disconnected if token refresh fails
                        connectionStateSetter?.SetConnectionState(ConnectionState.Disconnected);
                        return null;
                    }

                    _lastTokenReceived = DateTimeProvider.UtcNow;
                    _log?.Debug("Successfully refreshed access token");

                    // Store the new refresh token
                    LocalLoginInformation oldInfo = _localLoginService.GetLoginInformation(_config.AppId);
                    // When the server sends no new refresh token the old one is kept; the stored
                    // app id and subscription data are copied unchanged.
                    var loginData = new LocalLoginInformation(oldInfo.AppId, oldInfo.SubscriptionData, _tokenResponse.RefreshToken ?? refreshToken);
                    _localLoginService.StoreLoginInformation(loginData);

                    return _tokenResponse;
                }

                _log?.Debug("No refresh token found");
                // set as disconnected if no refresh token
                connectionStateSetter?.SetConnectionState(ConnectionState.Disconnected);
                return null;
            }

            return _tokenResponse;
        }

        public async Task<bool> LogoutAsync()
        {
            try
            {
                // The stored refresh token is preferred; the cached one is used only when nothing
                // is stored.
                string refreshToken = LoadRefreshToken() ?? _tokenResponse?.RefreshToken;
                if (refreshToken != null)
                {
                    // The client id and secret are sent as HTTP Basic credentials, the Base64 of
                    // "clientId:clientSecret".
                    var authHeaderBearer = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{_clientId}:{_clientSecret}"));
                    var revocationRequest = new TokenRevocationRequest
                    {
                        Address = _logOutEndpoint,
                        Token = refreshToken,
                        TokenTypeHint = "refresh_token",
                        Headers = { Authorization = new AuthenticationHeaderValue("Basic", authHeaderBearer) }
                    };

                    // The relative address "revocation" is resolved against the auth client's base
                    // address. A server-side error is only logged, and the local logout continues.
                    var revocationResult = await _httpClient.RevokeTokenAsync(revocationRequest);

                    if (revocationResult.IsError)
                    {
                        _log?.Error("Error logout process Server-Side");
                    }

                    _log?.Debug("Successfully called RevokeTokenAsync");
                }

                // The cache is cleared and Disconnected is set before the stored record is
                // removed, so both happen even when the removal fails and false is returned.
                _tokenResponse = null; // Immediately invalidate local state

                var connectionStateSetter = _loginManager as ICynoRiaManagerInternal;
                connectionStateSetter?.SetConnectionState(ConnectionState.Disconnected);

                // Deletes the whole stored login record for the app id, including its subscription
                // data.
                bool removingFailed = !RemoveRefreshToken();
                if (removingFailed)
                {
                    _log?.Error("Error removing refresh token from .loginData");
                    return false;
                }

                _tokenResponse = null;
                _log?.Info("Logout was successful");

                return true;
            }
            catch (Exception e)
            {
                _log?.Error("Error while logging out", e);
                return false;
            }
        }

        public bool IsTokenInvalid()
        {
            // A missing response or an empty access token is invalid regardless of time.
            if (string.IsNullOrEmpty(_tokenResponse?.AccessToken))
            {
                return true;
            }

            int expiresInSeconds = _tokenResponse.ExpiresIn;

            // Example: an ExpiresIn of 3600 received at time T gives an effective expiry at T plus
            // 3539 seconds. An ExpiresIn of 61 or less makes the token invalid at once.
            DateTime effectiveExpiry = _lastTokenReceived.AddSeconds(expiresInSeconds - _toleranceSeconds);

            return DateTimeProvider.UtcNow >= effectiveExpiry;
        }

        private async Task<TokenResponse> RefreshTokenAsync(string refreshToken = null)
        {
            try
            {
                // Sets the process-wide ServicePointManager protocols to TLS 1.2 and 1.3 on every
                // refresh call.
                System.Net.ServicePointManager.SecurityProtocol =
                   System.Net.SecurityProtocolType.Tls12 |
                   System.Net.SecurityProtocolType.Tls13; // Enable TLS 1.2 and TLS 1.3

                // Without an argument, the cached response's refresh token is used.
                var refreshRequest = new RefreshTokenRequest
                {
                    GrantType = "refresh_token",
                    ClientId = _clientId,
                    ClientSecret = _clientSecret,
                    RefreshToken = refreshToken ?? _tokenResponse.RefreshToken
                };

                TokenResponse response = await _httpClient.RequestRefreshTokenAsync(refreshRequest);
                if (response.IsError)
                {
                    _log?.Error($"Error receiving access token: {response.Error}");
                    return null;
                }

                // A successful refresh replaces the cache here as well as in the caller.
                _tokenResponse = response;
                _log?.Debug("New auth token successfully received");
                return _tokenResponse;
            }
            catch (Exception e)
            {
                // Any exception, such as a network failure, is logged and reported as null, like a
                // rejected refresh.
                _log?.Error("Error refreshing access token", e);
                return null;
            }
        }

        private string LoadRefreshToken()
        {
            // Null when no login record is stored for the app id.
            return _localLoginService.GetLoginInformation(_config.AppId)?.RefreshToken;
        }

        private bool RemoveRefreshToken()
        {
            return _localLoginService.DeleteLoginInformation(_config.AppId);
        }
    }
}
