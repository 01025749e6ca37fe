namespace AlbeLix.Models.Enums;

/// <summary>
/// Determines the type of  the application.
/// </summary>
public enum ApplicationType
{
    /// <summary>
    /// Zero value, so uninitialised or failed settings read as None.
    /// </summary>
    None,           //The type is unknown, or due to a startup failure.

    /// <summary>
    /// The minimal version of the application.
    /// </summary>
    Restricted,

    /// <summary>
    /// The full version of the application.
    /// </summary>
    Unrestricted,

    // Other spellings of the same three meanings.
    Unknown = None,
    Undefined = None,
    Single = None,
    Free = Restricted,
    RESTRICTED = Restricted,
    Unregistered = Restricted,
    Paid = Unrestricted,
    Premium = Unrestricted
}
