namespace CynoRia.Enums;

/// <summary>
/// Enumeration of result codes used to determine which information/options to display to the client.
/// </summary>
public enum LoginResult
{
    /// <summary>
    /// Only Success means access; callers pick the message shown from the other codes.
    /// </summary>
    Success,
    ExpiredSubscription,
    WrongCredentials,
    NoCredentials,
    NoNetwork,
    NoSubscription,
    UnknownError,
    IncorrectCredentials = WrongCredentials,
    Expired = ExpiredSubscription,
    NotPremium = NoSubscription,
    Error = UnknownError
}
