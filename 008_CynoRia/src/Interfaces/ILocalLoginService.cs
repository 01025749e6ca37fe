using CynoRia.Model;

namespace CynoRia.Interfaces;

/// <summary>
/// Used for open locally stored login information to persist refresh tokens.
/// This is used in a different manner than <see cref="ILocalLoginEndpoint"/>
/// because this may be used in the future to persist multiple tokens to the
/// filesystem. For now, it holds only a single token
/// </summary>
public interface ILocalLoginService
{
    /// <summary>
    /// Gets login data from the filesystem.
    /// </summary>
    /// <returns>Valid object if it exists, or null.</returns>
    LocalLoginInformation? GetLoginInformation(int appId);

    /// <summary>
    /// Determines if there is login information stored for a specific application ID.
    /// </summary>
    /// <param name="appId">Application ID to check.</param>
    /// <returns>True when login information exists.</returns>
    bool HasLoginInformation(int appId);
    
    /// <summary>
    /// Stores login and subscription data to the filesystem, or elsewhere.
    /// </summary>
    /// <param name="data">Data to store.</param>
    /// <returns>True if saved successfully.</returns>
    bool StoreLoginInformation(LocalLoginInformation data);

    /// <summary>
    /// Removes saved login information, which will be retrieved from server on next login.
    /// </summary>
    /// <param name="appId">Application ID to delete.</param>
    bool DeleteLoginInformation(int appId);
}
