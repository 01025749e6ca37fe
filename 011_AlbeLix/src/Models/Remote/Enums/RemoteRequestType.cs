namespace AlbeLix.Models.Remote.Enums;

/// <summary>
/// Allows to differentiate GET and POST requests.
/// </summary>
public enum RemoteRequestType
{
    /// <summary>
    /// Default enum value. Determines a POST request type. Backup request can be used with RequestType.
    /// </summary>
    Post,

    /// <summary>
    /// Determines a GET request type.
    /// </summary>
    Get
}
