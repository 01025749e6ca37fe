namespace MinoDor.Model.Pricing.Remote.Enums
{
    /// <summary>
    /// Each value must have matching entries in both DiscountAndUrlHelper tables.
    /// </summary>
    public enum Dialog
    {
        Donation,
        DonationFunctionUpgrade,
        LicenseWithin,
        LicenseExpired,
        LicenseExpiredSpecialOffer,
        Restricted,
        RestrictedFunctionUpgrade,
        SubscriptionWithin,
        SubscriptionExpired,
        TrialWithin,
        TrialExpiredSpecialOffer,
        TrialExpired,
        TrialFunctionUpgrade,
        Free
    }
}
