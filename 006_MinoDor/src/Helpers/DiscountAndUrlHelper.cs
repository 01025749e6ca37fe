/*
 * Builds offer links and fetches remote prices for upgrade and licensing dialogs. Two dialog-keyed
 * tables give each dialog a path segment and a discount kind. The discount kind in turn picks the
 * function segment of the link. GetOfferUrl joins these with the app id and promo tag. The two
 * async methods call RemotePricingService.Instance and return null unless the reply is ready, and
 * for offers also currently valid.
 */
using AlbeLix.Helpers;
using AlbeLix.Models;
using MinoDor.Model.Pricing.Remote;
using MinoDor.Model.Pricing.Remote.Enums;
using MinoDor.Model.Pricing.Remote.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MinoDor.Helpers
{
    public static class DiscountAndUrlHelper
    {
        /// <summary>
        /// Four positional slots: function, app id, dialog segment and promo tag, filled by
        /// GetOfferUrl and then lowercased as a whole.
        /// </summary>
        private const string _baseUrl = "https://go.vendor.example/{0}/{1}/{2}/{3}";
        /// <summary>
        /// Alias names in Dialog share numeric values, so they resolve to these same entries; a
        /// Dialog value missing here makes the indexer throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<Dialog, string> _dialogStrings = new()
        {
            { Dialog.Donation, "donation" },
            { Dialog.DonationFunctionUpgrade, "donation-functionupgrade" },
            { Dialog.LicenseWithin, "license-within" },
            { Dialog.LicenseExpired, "license-expired" },
            { Dialog.LicenseExpiredSpecialOffer, "license-expired-specialoffer" },
            { Dialog.Restricted, "restricted" },
            { Dialog.RestrictedFunctionUpgrade, "restricted-functionupgrade" },
            { Dialog.SubscriptionWithin, "subscription-within" },
            { Dialog.SubscriptionExpired, "subscription-expired" },
            { Dialog.TrialWithin, "trial-within" },
            { Dialog.TrialExpiredSpecialOffer, "trial-expired-specialoffer" },
            { Dialog.TrialExpired, "trial-expired" },
            { Dialog.TrialFunctionUpgrade, "trial-functionupgrade" },
            { Dialog.Free, "free" },
            { Dialog.BuyScreenSkipLimitationDialog, "buyscreen-skiplimitation" }
        };

        /// <summary>
        /// Only LicenseExpiredSpecialOffer, TrialExpiredSpecialOffer and Free map to Offer, which
        /// picks the discount function and is the only case that triggers the offer price lookup.
        /// </summary>
        private static readonly Dictionary<Dialog, Discount> _dialogDiscounts = new()
        {
            { Dialog.Donation, Discount.None },
            { Dialog.DonationFunctionUpgrade, Discount.None },
            { Dialog.LicenseWithin, Discount.None },
            { Dialog.LicenseExpired, Discount.None },
            { Dialog.LicenseExpiredSpecialOffer, Discount.Offer },
            { Dialog.Restricted, Discount.None },
            { Dialog.RestrictedFunctionUpgrade, Discount.None },
            { Dialog.SubscriptionWithin, Discount.None },
            { Dialog.SubscriptionExpired, Discount.None },
            { Dialog.TrialWithin, Discount.None },
            { Dialog.TrialExpiredSpecialOffer, Discount.Offer },
            { Dialog.TrialExpired, Discount.None },
            { Dialog.TrialFunctionUpgrade, Discount.None },
            { Dialog.Free, Discount.Offer },
            { Dialog.BuyScreenSkipLimitationDialog, Discount.None }
        };

        private static readonly Dictionary<Discount, string> _functions = new()
        {
            { Discount.None, "inappadbuyfull" },
            { Discount.Offer, "inappadbuydiscount" },
        };

        /// <summary>
        /// Example: LicenseWithin, daysLeft 5 and tag "Abc-Portal" give the segment
        /// license-within-5-portal and the function inappadbuyfull, and the tag appears as
        /// abc-portal. A daysLeft of zero or the default -1 adds no number, and only LicenseWithin
        /// and its alias DaysLeftDonation get one.
        /// </summary>
        public static string GetOfferUrl(AppInformation appInformation, Dialog dialog, int daysLeft = -1)
        {
            Guard.ThrowIfNull(appInformation, nameof(appInformation));
            Guard.ThrowIfZeroOrLess(appInformation.AppId, nameof(appInformation.AppId));
            Guard.ThrowIfNullOrWhitespace(appInformation.PromoTag, nameof(appInformation.PromoTag));

            string tag = appInformation.PromoTag.ToLower();
            string dialogString = _dialogStrings[dialog];

            // The license within dialog has an enddings (example: license-within-5 if 5 day are left)
            if (dialog == Dialog.LicenseWithin && daysLeft > 0)
            {
                dialogString += string.Format("-{0}", daysLeft);
            }

            // Portal tag ending
            if (tag.EndsWith("-portal"))
            {
                dialogString += "-portal";
            }

            Discount discount = _dialogDiscounts[dialog];
            string function = _functions[discount];

            return string.Format(_baseUrl, function, appInformation.AppId, dialogString, appInformation.PromoTag).ToLower();
        }

        /// <summary>
        /// Non-Offer dialogs return null without any remote call. For Offer dialogs the reply is
        /// kept only when its status is Ready, the offer is active and the current UTC time lies
        /// within ValidFrom to ValidTill inclusive.
        /// </summary>
        public static async Task<OfferPriceInformationResponse> GetOfferPriceInformationAsync(AppInformation appInformation, Dialog dialog)
        {
            Guard.ThrowIfNull(appInformation, nameof(appInformation));
            Guard.ThrowIfZeroOrLess(appInformation.AppId, nameof(appInformation.AppId));

            Discount discount = _dialogDiscounts[dialog];
            if (discount == Discount.Offer)
            {
                OfferPriceInformationResponse result = await RemotePricingService.Instance.GetOfferPriceInformationAsync(appInformation);

                if (result.Status == PriceStatus.Ready && result.IsOfferActive && DateTimeProvider.UtcNow >= result.ValidFrom && DateTimeProvider.UtcNow <= result.ValidTill)
                {
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Unlike the offer lookup, no dialog or validity window is checked, and any status other
        /// than Ready becomes null.
        /// </summary>
        public static async Task<PriceInformationResponse> GetPriceInformationAsync(AppInformation appInformation)
        {
            Guard.ThrowIfNull(appInformation, nameof(appInformation));
            Guard.ThrowIfZeroOrLess(appInformation.AppId, nameof(appInformation.AppId));

            PriceInformationResponse result = await RemotePricingService.Instance.GetPriceInformationAsync(appInformation);

            return result.Status == PriceStatus.Ready ? result : null;
        }

        private enum Discount
        {
            None,
            Offer
        }
    }
}
