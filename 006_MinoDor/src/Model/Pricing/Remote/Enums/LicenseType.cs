/*
 * License kinds; CurrentVersion is the zero default value.
 */
namespace MinoDor.Model.Pricing.Remote.Enums
{
    public enum LicenseType
    {
        CurrentVersion,
        SubscriptionYearly,
        Lifetime
    }
}
