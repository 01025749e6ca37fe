namespace PrinoTia.Model.Registration.Remote.Enums
{
    /// <summary>
    /// Result of an activation link request; the error page shows it as a number.
    /// </summary>
    public enum ActivationLinkStatus
    {
        InvalidInformation,
        InvalidAccessToken,
        TooManyRequests,
        ServerError,
        Created,
        Unknown
    }
}
