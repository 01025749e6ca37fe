using CynoRia.Model;

namespace CynoRia.Interfaces;

/// <summary>
/// Local login/subscription endpoint used for persisting data to underlying service(s).
/// </summary>
public interface ILocalLoginEndpoint
{
    /// <summary>
    /// Reads local configuration saved to filesystem.
    /// </summary>
    /// <returns>Local configuration file if it exists, otherwise null.</returns>
    LocalLoginData? Read();

    /// <summary>
    /// Writes <paramref name="data"/> to filesystem.
    /// </summary>
    /// <param name="data">Data to write/write/save.</param>
    /// <returns>True if write successful.</returns>
    bool Write(LocalLoginData data);
}
