using System;
using System.Threading.Tasks;
using Duende.IdentityModel.Client;
using CynoRia.Enums;
using CynoRia.Model;

namespace CynoRia.Interfaces;

/// <summary>
/// Central access point for the client application. Include in your IOC container for the UI, and then
/// can be used for all data access/consumption of the login/token/license services.
/// </summary>
public interface ICynoRiaManager : IDisposable
{
    // Login / logout
    
    /// <summary>
    /// Determines if login data exists locally for the client and passed in <paramref name="appId"/>.
    /// </summary>
    /// <param name="appId">Specific AppId to check. If not passed in, will use AppId values from configuration.</param>
    bool DoesLoginDataExist(int? appId = null);
    
    /// <summary>
    /// Determines if login data exists locally and if so checks login/licenses with server returning the results.
    /// </summary>
    public Task<LoginResult> CheckLogin();
    
    /// <summary>
    /// Attempts to log in with the username and password, and can keep those credentials stored locally
    /// for a long period (e.g. months).
    /// </summary>
    /// <param name="username">Username to log in with.</param>
    /// <param name="password">Password to log in with.</param>
    /// <param name="rememberLogin">Determines if local device keeps login credentials and/or subscription data so it
    /// can be used by the customer to access the repository locally.</param>
    /// <returns>Results of the login/check and tokens, if data retrieved.</returns>
    /// <remarks>The login system does not keep passwords unless explicitly asked to.</remarks>
    Task<LoginResult> LoginAsync(string username, string password, bool rememberLogin = true);

    /// <summary>
    /// Attempts to log out of the system, and destroy local login/subscription data. <see cref="LoginAsync"/> needs
    /// to be called after logout in order to use the client. The local login data is directly cleared, with the server logout running
    /// in the background.
    /// </summary>
    /// <returns>True when the logout has succeeded.</returns>
    Task<bool> LogoutAsync();
    
    // Subscription access events
    
    /// <summary>
    /// Sets event handlers for connection state changed, subscription data changed, and login result changed events.
    /// </summary>
    /// <param name="eventHandler">Event handler to register.</param>
    void SetEventHandlers(ICynoRiaEventHandler eventHandler);
    
    /// <summary>
    /// Current connection state of the service, which determines if the user is licensed and
    /// a connection exists that allows it.
    /// </summary>
    ConnectionState CurrentConnectionState { get; }
    
    /// <summary>
    /// Determines if the token (access or refresh token) is invalid or nonexistent for 
    /// use locally with the client.
    /// </summary>
    /// <returns>True if invalid or missing.</returns>
    bool IsTokenInvalid();
    
    // Service connectivity 
    /// <summary>
    /// Retrieves access and refresh tokens from the server if the user credentials are still
    /// valid, otherwise the call will return null and they must again log in.
    /// </summary>
    /// <returns>Refreshed access/refresh token or null if login required.</returns>
    public Task<TokenResponse> GetOrRenewAccessTokenAsync();

    /// <summary>
    /// Returns the url for the forgot password site enabled by the
    /// authentication provider.
    /// </summary>
    /// <returns>Url string.</returns>
    string GetForgotPasswordUrl();

    /// <summary>
    /// Loads the system web browser to the forgot password page so the
    /// user can reset their password.
    /// </summary>
    void OpenForgotPasswordWebsite();

    /// <summary>
    /// Checks the connection to the authentication server, returning true if the server
    /// is reachable.
    /// </summary>
    Task<bool> IsAuthAPIAvailable();
    
    /// <summary>
    /// Unlike the connectivity variant, this checks the licence without confirming the server is
    /// reachable.
    /// </summary>
    Task<bool> VerifyUserAccessAsync();
    Task<LicenseTokenResponse> VerifyUserConnectivityAndAccessAsync();
    /// <summary>
    /// Needs a token from GetOrRenewAccessTokenAsync, which may be null when a new login is
    /// required; callers must not pass that null on.
    /// </summary>
    Task<LicenseTokenResponse> GetOrRenewLicenseTokenAsync(TokenResponse token);
    bool IsLicenseExpired();
    /// <summary>
    /// Depends on MaxOfflineDays from configuration; a value below 0 means offline access is never
    /// allowed.
    /// </summary>
    bool CanAccessOffline();
    
    /// <summary>
    /// Gets the subscription data from memory, or the local storage, attempting retrieval if no
    /// memory or local data is unavailable.
    /// </summary>
    /// <returns>Subscription data or <see langword="null"/> if this can't be obtained.</returns>
    SubscriptionData GetSubscriptionData();

    /// <summary>
    /// Attempts to access the subscription data from the local cache <b>only</b> and
    /// returns that result.
    /// </summary>
    /// <returns>Data or <see langword="null"/> if local subscription data does not exist.</returns>
    SubscriptionData GetLocalSubscriptionData();

    /// <summary>
    /// Saves the subscription data to memory and optionally local data.
    /// </summary>
    /// <param name="data">Data to save.</param>
    /// <param name="refreshToken">Optional refresh token to save alongside it.</param>
    void SaveSubscriptionData(SubscriptionData data, string? refreshToken= null);
}
