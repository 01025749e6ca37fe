/*
 * Coordinates online login, license checks, offline access and persisted login data for one
 * configured app id. LoginAsync and CheckLogin follow the same sequence. They confirm the login
 * and license endpoints are reachable and get an access token from the token service. They then
 * get a license token from the license service and check its expiry. Successful logins are
 * persisted through the local login service, and that stored record also drives CheckLogin and
 * offline access. CurrentConnectionState is the shared state: the services update it through
 * SetConnectionState, and each real change notifies both the registered event handler and the
 * ConnectionStateChanged event.
 */
using AlbeLix;
using AlbeLix.Helpers;
using AlbeLix.Interfaces;
using AlbeLix.Models;
using CytaLin.Commons.Interfaces;
using CynoRia.Enums;
using CynoRia.Interfaces;
using CynoRia.Model;
using Duende.IdentityModel.Client;
using System;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace CynoRia
{
    public sealed class CynoRiaManager : ICynoRiaManager, IDisposable, ICynoRiaManagerInternal
    {
        private const string _forgotPasswordUrl = @"https://www.obrotia.de/account/forgotpassword";
        /// <summary>
        /// Resolved once when the type is first used; IsAuthAPIAvailable probes this endpoint and
        /// the license one.
        /// </summary>
        private static readonly string _checkloginAvailabilityUrl = RemoteHostSetting.Resolve(@"https://login-api.obrotia.de/checkAvailability");
        private static readonly string _checkLicenseAvailabilityUrl = RemoteHostSetting.Resolve("https://program-api.obrotia.de/checkAvailability");

        private readonly ICytaLin _log;
        private readonly ILocalLoginService _localLoginService;
        private readonly IInternetHelper _internetHelper;
        private readonly ICynoRiaConfiguration _config;
        private readonly IAuthTokenService _authTokenService;
        private readonly ILicenseService _licenseService;
        private readonly AppInformation _appInformation;
        /// <summary>
        /// Set through SetEventHandlers and may stay null, so every use is null-conditional.
        /// </summary>
        private ICynoRiaEventHandler _loginEventHandler;
        private bool _disposed;
        /// <summary>
        /// Starts as Disconnected until a login, an offline check or a service changes it.
        /// </summary>
        private ConnectionState _currentConnectionState = ConnectionState.Disconnected;

        public delegate IAuthTokenService AuthTokenServiceFactory(ICynoRiaManager loginManager);
        public delegate ILicenseService LicenseServiceFactory(ICynoRiaManager loginManager, IAuthTokenService authTokenService);

        internal event Action<ConnectionState> ConnectionStateChanged;

        public ConnectionState CurrentConnectionState
        {
            get => _currentConnectionState;
            private set
            {
                // Assigning the current value does nothing, so listeners only hear real
                // transitions, such as Connected to Offline, and never Offline to Offline.
                if (_currentConnectionState != value)
                {
                    _currentConnectionState = value;
                    // The event handler is told before the subscribers of ConnectionStateChanged.
                    _loginEventHandler?.OnConnectionStateChanged(value);
                    ConnectionStateChanged?.Invoke(value);
                }
            }
        }

        public CynoRiaManager(ICytaLin log, ILocalLoginService localLoginService,
            IInternetHelper internetHelper, ICynoRiaConfiguration config,
            AuthTokenServiceFactory authTokenServiceFactory, LicenseServiceFactory licenseServiceFactory, AppInformation appInformation)
        {
            _log = log;
            _localLoginService = localLoginService;
            _config = config;
            _internetHelper = internetHelper;
            // The token service is built first because the license factory needs it. Both
            // factories receive this while _appInformation is still unassigned.
            _authTokenService = authTokenServiceFactory(this);
            _licenseService = licenseServiceFactory(this, _authTokenService);
            _appInformation = appInformation;
        }

        public async Task<LoginResult> LoginAsync(string username, string password, bool rememberLogin = true)
        {
            LoginResult result;

            try
            {
                // When the endpoints are unreachable, NoNetwork is reported at once, the
                // connection state is left unchanged and the credentials are never sent.
                bool apiAvailable = await IsAuthAPIAvailable();

                if (!apiAvailable)
                {
                    result = LoginResult.NoNetwork;
                    _loginEventHandler?.OnLoginResultChanged(result);
                    return result;
                }

                TokenResponse tokenResponse = await _authTokenService.GetAccessTokenAsync(username, password);

                if (tokenResponse == null) // Login failed
                {
                    // The token service returns null when the token endpoint answers with an
                    // error, and this is reported as WrongCredentials.
                    CurrentConnectionState = ConnectionState.Disconnected;
                    result = LoginResult.WrongCredentials;
                }
                else
                {
                    LicenseTokenResponse subscriptionDataTask = await GetOrRenewLicenseTokenAsync(tokenResponse);

                    // A missing license token and an expired license are both reported as
                    // NoSubscription, and the license service's license is cleared.
                    if (subscriptionDataTask == null || IsLicenseExpired())
                    {
                        _licenseService.ClearLicense();
                        CurrentConnectionState = ConnectionState.Disconnected;
                        result = LoginResult.NoSubscription;
                    }
                    else
                    {
                        CurrentConnectionState = ConnectionState.Connected;
                        result = LoginResult.Success;

                        // Only a fully successful login is persisted with its refresh token;
                        // DoesLoginDataExist and the token service's renewal later read this
                        // record.
                        if (rememberLogin)
                        {
                            // Save login data
                            _localLoginService.StoreLoginInformation(new LocalLoginInformation(_config.AppId, _licenseService.SubscriptionData, tokenResponse?.RefreshToken));
                        }
                    }
                }
            }
            catch (Exception e) when (e is HttpRequestException or TaskCanceledException || e.GetBaseException() is SocketException)
            {
                // Network failures, including a SocketException wrapped inside another exception,
                // map to NoNetwork; any other exception maps to UnknownError. The connection state
                // is not touched in either case.
                result = LoginResult.NoNetwork;
                _log?.Error("Failed to login due to a network error.", e);
            }
            catch (Exception e)
            {
                result = LoginResult.UnknownError;
                _log?.Error($"Failed to login for user {username}.", e);
            }

            // Every exit of LoginAsync reports its result to the event handler exactly once,
            // including the early NoNetwork return above.
            _loginEventHandler?.OnLoginResultChanged(result);
            return result;
        }

        public async Task<bool> LogoutAsync()
        {
            try
            {
                // The license is cleared before the token is revoked, so it is gone even when the
                // later logout step fails.
                _licenseService.ClearLicense();
                return await _authTokenService.LogoutAsync();
            }
            catch (Exception e)
            {
                _log?.Error("Logout failed", e);
                throw;
            }
        }

        public bool IsTokenInvalid()
        {
            try
            {
                return _authTokenService.IsTokenInvalid();
            }
            catch (Exception e)
            {
                _log?.Error("Token invalid check failed", e);
                // A check that throws counts as an invalid token.
                return true;
            }
        }

        public async Task<TokenResponse> GetOrRenewAccessTokenAsync()
        {
            try
            {
                return await _authTokenService.GetOrRenewAccessTokenAsync();
            }
            catch (Exception e)
            {
                _log?.Error("Error while getting access token", e);
                throw;
            }
        }

        public async Task<bool> VerifyUserAccessAsync()
        {
            try
            {
                LicenseTokenResponse response = await _licenseService.VerifyUserAccessAsync();
                // Access needs both a license token and an unexpired license; any exception yields
                // false.
                return response != null && !_licenseService.IsLicenseExpired();
            }
            catch (Exception e)
            {
                _log?.Error("Access verification failed", e);
                return false;
            }
        }

        public async Task<LicenseTokenResponse> VerifyUserConnectivityAndAccessAsync()
        {
            try
            {
                return await _licenseService.VerifyUserConnectivityAndAccessAsync();
            }
            catch (Exception e)
            {
                _log?.Error("Connectivity verification failed", e);
                throw;
            }
        }

        public async Task<LicenseTokenResponse> GetOrRenewLicenseTokenAsync(TokenResponse token)
        {
            return await _licenseService.GetOrRenewLicenseTokenAsync(token);
        }

        public SubscriptionData GetSubscriptionData()
        {
            // Falls back to the stored subscription data when the license service has none in
            // memory.
            return _licenseService?.SubscriptionData ?? GetLocalSubscriptionData();
        }

        public SubscriptionData GetLocalSubscriptionData()
        {
            return _localLoginService.GetLoginInformation(_config.AppId)?.SubscriptionData;
        }

        public void SaveSubscriptionData(SubscriptionData data, string refreshToken = null)
        {
            // Without a new refresh token the stored one is kept.
            var loginData = new LocalLoginInformation(_config.AppId, data, refreshToken ?? _localLoginService.GetLoginInformation(_config.AppId)?.RefreshToken);
            // When nothing is stored and no token is passed, the record is saved with a null
            // refresh token.
            _localLoginService.StoreLoginInformation(loginData);
        }

        public bool IsLicenseExpired()
        {
            return _licenseService.IsLicenseExpired();
        }

        public void SetEventHandlers(ICynoRiaEventHandler eventHandler)
        {
            // The same handler receives the license service's events and this manager's
            // login-result and connection-state callbacks.
            _licenseService.SetEventHandler(eventHandler);
            _loginEventHandler = eventHandler;
            _log?.Info("Configured event handlers for LicenseService and AuthTokenService");
        }

        public string GetForgotPasswordUrl() => _forgotPasswordUrl;

        public async Task<bool> IsAuthAPIAvailable()
        {
            // Checks both the login and the license availability endpoints. Only the
            // Online flag counts; internet access alone does not.
            OnlineStatus internetAvailability = await _internetHelper.CheckServiceStatus(false, null, _checkloginAvailabilityUrl, _checkLicenseAvailabilityUrl);
            // HasFlag accepts any status that includes Online, even when it is combined with other
            // flags.
            if (internetAvailability.HasFlag(OnlineStatus.Online))
            {
                return true;
            }

            _log?.Warn($"Authentication API is not available. Internet status: {internetAvailability}");
            return false;
        }

        public void OpenForgotPasswordWebsite()
        {
            try
            {
                _log?.Info($"Opening 'forgot password' web page...");
                // Failures to open the page are logged and swallowed, so callers get no error.
                _internetHelper.OpenUrl(_forgotPasswordUrl);
            }
            catch (Exception e)
            {
                _log?.Error($"Error while opening 'forgot password' web page", e);
            }
        }

        public bool DoesLoginDataExist(int? appId = null)
        {
            // Without an argument, the configured app id is checked.
            bool exists = _localLoginService.HasLoginInformation(appId ?? _config.AppId);
            return exists;
        }

        /// <summary>
        /// Returns NoCredentials before any network call when no login record is stored; otherwise
        /// it chooses between the offline path and the online token and license checks below.
        /// </summary>
        public async Task<LoginResult> CheckLogin()
        {
            if (!DoesLoginDataExist())
            {
                _log?.Debug("User is not logged in (No credentials stored)");
                return LoginResult.NoCredentials;
            }

            bool isAuthAPIAvailable = await IsAuthAPIAvailable();

            if (!isAuthAPIAvailable)
            {
                _log?.Info($"No internet connection detected, Attempting offline mode...");

                // Both the app's offline feature and CanAccessOffline must allow it;
                // CanAccessOffline also switches the state to Offline as a side effect.
                if (_appInformation.Features.CanAccessOffline && CanAccessOffline())
                {
                    _log?.Info($"User can access offline");

                    return LoginResult.Success;
                }

                _log?.Info($"User cannot access offline");

                return LoginResult.NoNetwork;
            }

            // Exceptions are rethrown by GetOrRenewAccessTokenAsync and are not caught here. A
            // null token means no refresh token was stored or refreshing failed, and the token
            // service has already set Disconnected.
            TokenResponse accessToken = await GetOrRenewAccessTokenAsync();

            if (accessToken == null)
            {
                _log?.Debug("User is not logged in (Login failed)");
                return LoginResult.UnknownError;
            }

            _log?.Debug("User is logged in");

            var licenseTokenResponse = await GetOrRenewLicenseTokenAsync(accessToken);

            if (licenseTokenResponse == null)
            {
                _log?.Debug("No subscription");
                return LoginResult.NoSubscription;
            }

            // Checked after the license token, so an expired license is told apart from a missing
            // one, whereas LoginAsync reports both as NoSubscription.
            if (IsLicenseExpired())
            {
                _log?.Debug("Expired subscription");
                return LoginResult.ExpiredSubscription;
            }

            _log?.Debug("Valid subscription found");
            return LoginResult.Success;
        }

        public bool CanAccessOffline()
        {
            try
            {
                LocalLoginInformation loginInformation = _localLoginService.GetLoginInformation(_config.AppId);

                if (loginInformation != null)
                {
                    // The offline limit is the earlier of the token issue date plus MaxOfflineDays
                    // and the next renewal. Example: a token issued on day 0 with MaxOfflineDays
                    // 14 gives day 14, and with NextRenewal on day 10 the limit is day 10. Access
                    // is then allowed on day 9 but not on day 10 or later, because the comparison
                    // is strict.
                    DateTime maxOfflineExpiryDate = loginInformation.SubscriptionData?.TokenIssuedDate.AddDays(_config.MaxOfflineDays) ?? DateTime.MinValue;
                    bool canAccessOffline = DateTimeProvider.UtcNow < MinDateTime(maxOfflineExpiryDate, loginInformation.SubscriptionData.NextRenewal);

                    // can access offline: set connection state to offline initially so AuthToken/LicenseService know
                    if (canAccessOffline)
                    {
                        CurrentConnectionState = ConnectionState.Offline;
                    }

                    return canAccessOffline;
                }

                _log?.Info("No valid subscription credential found for offline access.");
                return false;
            }
            catch (Exception e)
            {
                // Any exception during the check is logged and treated as no offline access.
                _log?.Error("Error while checking offline capability", e);
                return false;
            }
        }

        private static DateTime MinDateTime(DateTime dt1, DateTime dt2)
        {
            // For equal values the first argument is returned, which is the same instant.
            return dt1 <= dt2 ? dt1 : dt2;
        }

        public void SetConnectionState(ConnectionState connectionState)
        {
            // Goes through the property setter, so callers such as AuthTokenService only trigger
            // notifications on real changes.
            CurrentConnectionState = connectionState;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // After the first call, further Dispose calls do nothing.
            if (!_disposed)
            {
                // Only services that implement IDisposable are disposed.
                if (disposing)
                {
                    (_authTokenService as IDisposable)?.Dispose();
                    (_licenseService as IDisposable)?.Dispose();
                }
                _disposed = true;
            }
        }
    }
}
