using System.Threading.Tasks;
using Duende.IdentityModel.Client;
using CynoRia.Model;

namespace CynoRia.Interfaces;

/// <summary>
/// The token layer under the manager; the manager methods with the same names expose these results
/// to the client.
/// </summary>
public interface IAuthTokenService
{
    /// <summary>
    /// Retrieves access and refresh tokens from the server if the user credentials are still
    /// valid, otherwise the call will return null and they must again log in.
    /// </summary>
    /// <param name="username">Username of user to login with.</param>
    /// <param name="password">User-keyed password.</param>
    /// <returns>Access/refresh token or null if login failed.</returns>
    Task<TokenResponse> GetAccessTokenAsync(string username, string password);
    
    /// <summary>
    /// Retrieves access and refresh tokens from the server if the user credentials are still
    /// valid, otherwise the call will return null and they must again log in.
    /// </summary>
    /// <returns>Refreshed access/refresh token or null if login required.</returns>
    Task<TokenResponse> GetOrRenewAccessTokenAsync();
    
    /// <summary>
    /// Clearing local data is not part of this contract; the manager clears local data before the
    /// server logout finishes.
    /// </summary>
    Task<bool> LogoutAsync();
    
    /// <summary>
    /// Determines if the token (access or refresh token) is invalid for 
    /// use locally with the client.
    /// </summary>
    /// <returns>True if invalid.</returns>
    bool IsTokenInvalid();
}
