/*
 * Offer price response models. OfferPriceInformationResponseData nests Offer, OfferProduct and
 * Validity, all with settable properties. OfferPriceInformationResponse flattens them into
 * read-only values for one app ID.
 */
using System;
using System.Linq;
using MinoDor.Model.Pricing.Remote.Enums;

namespace MinoDor.Model.Pricing.Remote.Models
{
    public class OfferPriceInformationResponseData
    {
        public Offer Offer { get; set; }
    }

    public class Offer
    {
        public bool Active { get; set; }
        public string Key { get; set; }
        public LicenseTypePriceInfo LicenseTypePriceInfo { get; set; }
        public OfferProduct[] Products { get; set; }
        public Validity Validity { get; set; }
    }

    public class OfferProduct
    {
        public int DisplayPercentageDiscount { get; set; }
        public int ProductId { get; set; }
        public Prices DisplayPrice { get; set; }
    }

    public class Validity
    {
        public DateTime DateFrom { get; set; }
        public DateTime DateTill { get; set; }
    }

    public class OfferPriceInformationResponse
    {
        public PriceStatus Status { get; }
        public LicenseTypePriceInfo LicenseTypePriceInfo { get; }
        public bool IsOfferActive { get; }
        public string OfferKey { get; }
        public int Discount { get; }
        public DateTime ValidFrom { get; }
        public DateTime ValidTill { get; }
        /// <summary>
        /// Missing data gives a null key, an inactive offer and a 0 discount. The discount comes
        /// from the first product whose ProductId equals appId: for appId 5 with products 3 and 5,
        /// product 5's DisplayPercentageDiscount is used.
        /// </summary>
        public OfferPriceInformationResponse(int appId, PriceStatus status, OfferPriceInformationResponseData data)
        {
            Discount = 0;
            Status = status;
            LicenseTypePriceInfo = data?.Offer?.LicenseTypePriceInfo;
            IsOfferActive = data?.Offer?.Active ?? false;
            OfferKey = data?.Offer?.Key;
            var appOffer = data?.Offer?.Products?.FirstOrDefault(a => a.ProductId == appId);
            if (appOffer != null)
            {
                Discount = appOffer.DisplayPercentageDiscount;
            }

            // With no data or offer the window is open-ended, MinValue to MaxValue; an offer that
            // is present needs a non-null Validity for these lines.
            ValidFrom = data?.Offer?.Validity.DateFrom ?? DateTime.MinValue;
            ValidTill = data?.Offer?.Validity.DateTill ?? DateTime.MaxValue;
        }
    }
}
