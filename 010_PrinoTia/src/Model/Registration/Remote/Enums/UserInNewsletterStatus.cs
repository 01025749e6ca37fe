namespace PrinoTia.Model.Registration.Remote.Enums
{
    /// <summary>
    /// Result of the newsletter (activation) check; the error page shows it as a number. The
    /// upper-case error names are the waiting page's names for the service's errors.
    /// </summary>
    public enum UserInNewsletterStatus
    {
        Ok,
        NotInNewsletter,
        InvalidAccessToken,
        TooManyRequests,
        ServerError,
        Unknown,
        WEBSEITE_NICHT_ERREICHBAR,
        SV_NICHT_ERREICHBAR,

        GWN_ERROR = Unknown,
        SV_ERROR = ServerError,
        CLIENT_ERROR = InvalidAccessToken,
        FIREWALL_ERROR = TooManyRequests
    }
}
