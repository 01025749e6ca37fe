namespace PrinoTia.Model.Registration.Remote.Enums
{
    /// <summary>
    /// Result of the newsletter (activation) check; the error page shows it as a number.
    /// </summary>
    public enum UserInNewsletterStatus
    {
        Ok,
        NotInNewsletter,
        InvalidAccessToken,
        TooManyRequests,
        ServerError,
        Unknown,
        GWN_ERROR,
        WEBSEITE_NICHT_ERREICHBAR,
        SV_NICHT_ERREICHBAR,
        SV_ERROR,
        CLIENT_ERROR,
        FIREWALL_ERROR
    }
}
