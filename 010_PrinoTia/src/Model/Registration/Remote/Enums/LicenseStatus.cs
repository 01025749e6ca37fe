namespace PrinoTia.Model.Registration.Remote.Enums
{
    /// <summary>
    /// Result of a licence activation or check; the error page shows it as a number.
    /// </summary>
    public enum LicenseStatus
    {
        Activated,
        NotAcceptable,
        CampaignInactiveOrTooManyActivations,
        CampaignOrLicenseExpired,
        InvalidAccessToken,
        ServerError,
        Unknown
    }
}
