/*
 * Price tables: LicenseTypePriceInfo holds yearly subscription, lifetime and current-version
 * prices, each a Prices set in EUR, USD, CHF and GBP.
 */
using MinoDor.Model.Pricing.Remote.Enums;

namespace MinoDor.Model.Pricing.Remote.Models
{
    public class LicenseTypePriceInfo
    {
        public Prices SubscriptionYearly { get; set; }
        public Prices Lifetime { get; set; }
        public Prices CurrentVersion { get; set; }
    }

    public class Prices
    {
        public double EUR { get; set; }
        public double USD { get; set; }
        public double CHF { get; set; }
        public double GBP { get; set; }
    }
}
