namespace MinoDor.Model.Pricing.Remote.Enums
{
    /// <summary>
    /// Each value (not the aliases) must have matching entries in both DiscountAndUrlHelper tables.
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
        Free,
        BuyScreenSkipLimitationDialog,

        // Spellings of the callers for the same dialogs
        TrialOver = TrialExpired,
        TrialOverFirstTime = TrialExpiredSpecialOffer,
        DaysLeftDonation = LicenseWithin,
        DaysLeftFunctionUpgrade = LicenseExpired,
        FirstTimeDiscount = LicenseExpiredSpecialOffer
    }
}
