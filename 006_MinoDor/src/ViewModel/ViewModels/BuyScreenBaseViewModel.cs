/*
 * Supplies the shared data and actions of buy-style screens. Icons, feature texts and the
 * no-thanks caption come from a FeatureScreenParameter, localized through Language and looked up
 * in application resources. The constructor starts price retrieval, which either takes a fixed
 * override price or fetches offer and default prices in the background and raises change
 * notifications when done. Buy records a telemetry click, opens the override link or the offer URL
 * for the derived screen's dialog type, then closes. Derived classes supply the telemetry action
 * names and may add a label.
 */
using MinoDor.Model;
using MinoDor.Model.Pricing.Remote.Enums;
using AbLanguage.Model;
using CytaLin.Commons.Interfaces;
using System.Windows;
using AlbeLix.Helpers;
using MinoDor.Helpers;
using DrabeRex;
using System;
using System.Threading.Tasks;

namespace MinoDor.ViewModel.ViewModels {
    public abstract class BuyScreenBaseViewModel : PriceInformationBaseViewModel {
        protected const string _fallbackFeatureIconKey = "GenericProFeatureIcon";
        protected const string _fallbackLogoIconKey = "FallbackLogoIcon";

        protected readonly Dialog _trialDialogType;
        private readonly FeatureScreenParameter _baseParameter;

        /// <summary>
        /// TryFindResource returns null instead of throwing when the key is not found.
        /// </summary>
        public object LogoIcon => Application.Current.TryFindResource(_baseParameter.LogoIconKey ?? string.Empty);
        /// <summary>
        /// FindResource throws when the key is missing, unlike TryFindResource. A null feature icon
        /// key falls back to the generic feature icon.
        /// </summary>
        public object Feature1Icon => Application.Current.FindResource(_baseParameter.Feature1IconKey ?? _fallbackFeatureIconKey);
        public object Feature2Icon => Application.Current.FindResource(_baseParameter.Feature2IconKey ?? _fallbackFeatureIconKey);
        public object Feature3Icon => Application.Current.FindResource(_baseParameter.Feature3IconKey ?? _fallbackFeatureIconKey);
        public object Feature4Icon => Application.Current.FindResource(_baseParameter.Feature4IconKey ?? _fallbackFeatureIconKey);
        public string Feature1 => Language.GetTranslation(_baseParameter.Feature1Key);
        public string Feature2 => Language.GetTranslation(_baseParameter.Feature2Key);
        public string Feature3 => Language.GetTranslation(_baseParameter.Feature3Key);
        public string Feature4 => Language.GetTranslation(_baseParameter.Feature4Key);
        public string Feature1Description => Language.GetTranslation(_baseParameter.Feature1DescriptionKey);
        public string Feature2Description => Language.GetTranslation(_baseParameter.Feature2DescriptionKey);
        public string Feature3Description => Language.GetTranslation(_baseParameter.Feature3DescriptionKey);
        public string Feature4Description => Language.GetTranslation(_baseParameter.Feature4DescriptionKey);
        public string NoThanksText {
            get {
                // Example: if the optional caption translates to blank and NotBuy1 and NotBuy2
                // translate to A and B, the text is "A - B". With a blank NotBuy2 it is just A.
                var noThanksText = Language.GetTranslation(_baseParameter.OptionalNoThanksCaptionKey);
                if (string.IsNullOrWhiteSpace(noThanksText)) {
                    var noThanksString1 = Language.GetTranslation("MinoDor.TrialRunningScreen.NotBuy1");
                    var noThanksString2 = Language.GetTranslation("MinoDor.TrialRunningScreen.NotBuy2");
                    if (!string.IsNullOrWhiteSpace(noThanksString2)) {
                        noThanksString1 = $"{noThanksString1} - {noThanksString2}";
                    }

                    noThanksText = noThanksString1;
                }

                return noThanksText;
            }
        }

        public abstract string TelemetryClickEventAction { get; }
        public abstract string TelemetryShownEventAction { get; }
        /// <summary>
        /// Zero until an offer response has been retrieved, and stays zero when none could be
        /// fetched.
        /// </summary>
        public int Discount => _offerPriceInformationResponse?.Discount ?? 0;

        public object FallbackFeature1Icon => Application.Current.TryFindResource(_fallbackFeatureIconKey);
        public object FallbackFeature2Icon => Application.Current.TryFindResource(_fallbackFeatureIconKey);
        public object FallbackFeature3Icon => Application.Current.TryFindResource(_fallbackFeatureIconKey);
        public virtual string TelemetryEventLabel => null;
        protected BuyScreenBaseViewModel(ICytaLin log, FeatureScreenParameter parameter, Dialog trialDialogType) : base(log, parameter) {
            _trialDialogType = trialDialogType;
            _baseParameter = parameter;
            
            // RetrievePriceInformation is overridable and called here, so an override runs before
            // any derived constructor body.
            RetrievePriceInformation();
        }

        protected override void Buy(object obj) {
            DrabeRexFacade.AddLocalEventTelemetry("limitation_screens", TelemetryClickEventAction, TelemetryEventLabel);
            // A non-empty override link wins over the computed offer URL. If that URL comes back
            // empty, nothing is opened, but the screen closes either way.
            if (!string.IsNullOrEmpty(_baseParameter.OverrideWebsiteLink)) {
                InternetHelper.OpenUrl(_baseParameter.OverrideWebsiteLink);
            } else {
                var url = DiscountAndUrlHelper.GetOfferUrl(_baseParameter.AppInformation, _trialDialogType);
                if (!string.IsNullOrEmpty(url)) {
                    InternetHelper.OpenUrl(url);
                }
            }
            Close();
        }

        protected override void RetrievePriceInformation() {
            // A positive override price is used as is. DefaultPrice stays unset, and no remote
            // call or IsPriceOffer and Discount notification is made.
            if (_baseParameter.OverridePrice > 0) {
                CurrentPrice = _baseParameter.OverridePrice;
                return;
            }

            // The fetches run on a thread-pool task that is not awaited, so the constructor
            // returns before prices arrive. The property setters and notifications below run off
            // the calling thread.
            Task.Run(async () => {
                // Each fetch has its own try, so a failed offer request still lets the default
                // price load.
                try {
                    _offerPriceInformationResponse = await DiscountAndUrlHelper.GetOfferPriceInformationAsync(_baseParameter.AppInformation, _trialDialogType);
                } catch (Exception ex) {
                    _log?.Error("Error while retrieving current price", ex);
                }

                try {
                    _priceInformationResponse = await DiscountAndUrlHelper.GetPriceInformationAsync(_baseParameter.AppInformation);
                } catch (Exception ex) {
                    _log?.Error("Error while retrieving default price", ex);
                }

                // The default price is computed first so it can serve as CurrentPrice when no
                // offer response exists. Both prices take the yearly subscription entry.
                if (_priceInformationResponse != null) {
                    DefaultPrice = GetPriceForLicenseType(_priceInformationResponse.LicenseTypePriceInfo, LicenseType.SubscriptionYearly);
                }

                if (_offerPriceInformationResponse != null) {
                    CurrentPrice = GetPriceForLicenseType(_offerPriceInformationResponse.LicenseTypePriceInfo, LicenseType.SubscriptionYearly);
                } else {
                    CurrentPrice = DefaultPrice;
                }

                InvokePropertyChanged(nameof(IsPriceOffer));
                InvokePropertyChanged(nameof(Discount));
            });
        }

        /// <summary>
        /// Only the translated feature names and descriptions are re-announced when the language
        /// changes.
        /// </summary>
        protected override void LanguageChanged(LanguageMeta newLanguage) {
            InvokePropertyChanged(nameof(Feature1));
            InvokePropertyChanged(nameof(Feature1Description));
            InvokePropertyChanged(nameof(Feature2));
            InvokePropertyChanged(nameof(Feature2Description));
            InvokePropertyChanged(nameof(Feature3));
            InvokePropertyChanged(nameof(Feature3Description));
            InvokePropertyChanged(nameof(Feature4));
            InvokePropertyChanged(nameof(Feature4Description));
        }

        /// <summary>
        /// Falls back to AppName when Title is null, empty or whitespace.
        /// </summary>
        protected string GetAppTitleOrName() {
            var title = _baseParameter.AppInformation.Title;
            if (string.IsNullOrWhiteSpace(title)) title = _baseParameter.AppInformation.AppName;

            return title;
        }
    }
}
