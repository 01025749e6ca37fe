/*
 * Price query response models: PriceInformationResponseData wraps a Product with price info and
 * tags, and PriceInformationResponse holds a status, price info and a plus-version flag, all fixed
 * at construction.
 */
using MinoDor.Model.Pricing.Remote.Enums;

namespace MinoDor.Model.Pricing.Remote.Models
{
    public class PriceInformationResponseData
    {
        public Product Product { get; set; }
    }

    public class Product
    {
        public LicenseTypePriceInfo LicenseTypePriceInfo { get; set; }
        public string[] AdditionalTags { get; set; }
    }

    public class PriceInformationResponse
    {
        public PriceStatus Status { get; }
        public LicenseTypePriceInfo LicenseTypePriceInfo { get; }
        public bool HasPlusVersion { get; }

        public PriceInformationResponse(PriceStatus status, LicenseTypePriceInfo info, bool hasPlusVersion)
        {
            Status = status;
            LicenseTypePriceInfo = info;
            HasPlusVersion = hasPlusVersion;
        }
    }
}
