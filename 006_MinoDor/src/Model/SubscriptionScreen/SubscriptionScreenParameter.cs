using System;
using AlbeLix.Helpers;
using AlbeLix.Models;
using MinoDor.Model.Pricing.Remote.Enums;
using AbLanguage.Interface;
using CynoRia;
using CynoRia.Model;
using CynoRia.Services;
using Dialog = MinoDor.Model.Pricing.Remote.Enums.Dialog;
using MinoDor.Helpers;

namespace MinoDor.Model.SubscriptionScreen
{
    public sealed class SubscriptionScreenParameter : FeatureScreenParameter
    {
        private const int _subscriptionExpiringWarningDays = 7;
        private const string _translationPrefix = "MinoDor.SubscriptionScreen";
        
        private readonly SubscriptionData _subscriptionData;
        private readonly SubscriptionData _previousSubscriptionData;
        private string _subscriptionCase;

        public string DialogIconKey { get; }

        /// <summary>
        /// The subscription is expired.
        ///
        /// Reasons:
        /// - <see cref="_subscriptionData.LicenseExp"/> is expired or <see cref="_subscriptionData.NextRenewal"/> is expired
        /// </summary>
        public bool Expired => LicenseService.IsTokenExpired(_subscriptionData.LicenseExp, DateTimeProvider.UtcNow) ||
                               LicenseService.IsTokenExpired(_subscriptionData.NextRenewal, DateTimeProvider.UtcNow);

        /// <summary>
        /// Subscription is expiring in under <see cref="_subscriptionExpiringWarningDays"/> days.
        ///
        /// Determined by <see cref="SubscriptionData.TimeSpanUntilSubscriptionExpires"/>
        /// </summary>
        public bool Expiring => !Expired && _subscriptionData.TimeSpanUntilSubscriptionExpires.Days < _subscriptionExpiringWarningDays;

        /// <summary>
        /// The subscription expiration date
        /// </summary>
        public DateTime? SubscriptionExpirationDate => _subscriptionData?.LicenseExp;

        /// <summary>
        /// The subscription is renewed.
        ///
        /// Determined by <see cref="SubscriptionExpirationDate"/> and the previous subscription data <see cref="_previousSubscriptionData.LicenseExp"/>
        /// </summary>
        public bool Renewed { get; }

        /// <summary>
        /// The optional renewal url
        /// </summary>
        public string RenewalUrl { get; private set; }

        /// <summary>
        /// Get the current resource key based on available properties
        /// </summary>
        public string DescriptionKey => $"{_translationPrefix}.{_subscriptionCase}.Description";

        /// <summary>
        /// Get the current resource key based on available properties
        /// </summary>
        public string TitleKey => $"{_translationPrefix}.{_subscriptionCase}.Title";

        /// <summary>
        /// Action invoked after user has renewed subscription
        /// </summary>
        public Action PostRenewalAction { get; }

        /// <summary>
        /// Action invoked after user has clicked website button
        /// </summary>
        public Action PostOpenWebsiteUrlAction { get; }

        public SubscriptionScreenParameter(AppInformation appInformation, ILanguage language, SubscriptionData subscriptionData, SubscriptionData previousSubscriptionData = null, string dialogIconKey = null, Action postRenewalAction = null, Action postOpenWebsiteUrlAction = null)
        {
            Guard.ThrowIfNull(appInformation);
            Guard.ThrowIfNull(language);
            Guard.ThrowIfNull(subscriptionData);

            AppInformation = appInformation;
            Language = language;
            _subscriptionData = subscriptionData;
            _previousSubscriptionData = previousSubscriptionData ?? CynoRiaFacade.GetLocalSubscriptionData();

            // check if subscription is newer only if there is existing subscription data
            if (_previousSubscriptionData?.LicenseExp != null && SubscriptionExpirationDate.HasValue)
            {
                Renewed = _previousSubscriptionData.LicenseExp < SubscriptionExpirationDate.Value;
            }

            DialogIconKey = dialogIconKey ?? SetDialogIconKey();
            PostRenewalAction = postRenewalAction;
            PostOpenWebsiteUrlAction = postOpenWebsiteUrlAction;

            InitSubscriptionState();
        }

        private void InitSubscriptionState()
        {
            if (Expired)
            {
                _subscriptionCase = "Expired";
                RenewalUrl = DiscountAndUrlHelper.GetOfferUrl(AppInformation, Dialog.SubscriptionExpired);
            }
            else if (Expiring)
            {
                _subscriptionCase = "Expiring";
                RenewalUrl = DiscountAndUrlHelper.GetOfferUrl(AppInformation, Dialog.SubscriptionWithin);
            }
            else if (Renewed)
            {
                _subscriptionCase = "Renewed";
            }
        }

        private string SetDialogIconKey()
        {
            if (Renewed)
            {
                return "RenewedIcon";
            }

            return null;
        }
    }
}
