using System.Threading.Tasks;
using Duende.IdentityModel.Client;
using CynoRia.Model;

namespace CynoRia.Interfaces;

/// <summary>
/// License service. Called indirectly using <see cref="ICynoRiaManager"/>.
/// </summary>
public interface ILicenseService
{
    /// <summary>
    /// May be null until a licence has been fetched or after ClearLicense.
    /// </summary>
    SubscriptionData SubscriptionData { get; }
    void ClearLicense();
    void SetEventHandler(ICynoRiaEventHandler eventHandler);
    /// <summary>
    /// Needs a valid access token, so obtain it from the auth service first; the licence step
    /// depends on that order.
    /// </summary>
    Task<LicenseTokenResponse> GetOrRenewLicenseTokenAsync(TokenResponse token);
    bool IsLicenseExpired();
    
    /// <summary>
    /// Checks if the license is valid and online.
    /// </summary>
    Task<LicenseTokenResponse> VerifyUserConnectivityAndAccessAsync();
    
    /// <summary>
    /// Checks if the license is valid without confirming if
    /// online. 
    /// </summary>
    Task<LicenseTokenResponse> VerifyUserAccessAsync();
}
