/*
 * Drives a license-expiry screen: the days left pick the title, the day-count text and the button
 * style, and a three-part paragraph is filled with the app title, discount and price. The
 * constructor starts price retrieval. Retrieval either takes an override price at once or fetches
 * default and offer prices on a background task, then raises change notifications so the paragraph
 * texts are rebuilt. Buy records a telemetry event, opens either the override link or an offer URL
 * chosen from the days left and the first-time flag, and then closes the screen.
 */
using AlbeLix.Helpers;
using MinoDor.Helpers;
using MinoDor.Model.LicenseScreen;
using MinoDor.Model.Pricing.Remote;
using MinoDor.Model.Pricing.Remote.Enums;
using AbLanguage.Model;
using CytaLin.Commons.Interfaces;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace MinoDor.ViewModel.ViewModels
{
    public class LicenseScreenViewModel : PriceInformationBaseViewModel
    {
        private readonly LicenseScreenParameter _parameter;

        public int DaysLeft => _parameter.DaysLeft;

        /// <summary>
        /// Only exactly zero days selects the expired title; any other value, including a negative
        /// one, selects the expires-soon title.
        /// </summary>
        public string Title => Language.GetTranslation(_parameter.DaysLeft == 0 ? "MinoDor.LicenseScreen.LicenseExpired" : "MinoDor.LicenseScreen.LicenseExpiresSoon");

        public string DaysLeftText
        {
            get
            {
                // Picks the none, singular or plural key, and DaysLeft is then passed as the first
                // format argument; for example 1 uses the singular key, while 5 or -2 use the
                // plural key.
                string translationKey = DaysLeft switch
                {
                    0 => "MinoDor.LicenseScreen.NoRemainingDays",
                    1 => "MinoDor.LicenseScreen.RemainingDay",
                    _ => "MinoDor.LicenseScreen.RemainingDays",
                };

                string daysLeftText = string.Format(Language.GetTranslation(translationKey), DaysLeft);
                return daysLeftText;
            }
        }

        public string Paragraph1Part1Text
        {
            get
            {
                var translation = Language.GetTranslation("MinoDor.FirstTimeDiscount.Paragraph1Part1");

                // The formatted text is used only when both the translation and the app title are
                // non-empty; otherwise the fallback key is returned unformatted. A positive Year
                // is appended after a space, so Year 0 leaves the bare title.
                if (!string.IsNullOrEmpty(translation) && !string.IsNullOrEmpty(_parameter?.AppInformation?.Title))
                {
                    var nameWithYear = _parameter.AppInformation.Title;

                    if (_parameter.AppInformation.Year > 0)
                    {
                        nameWithYear = $"{_parameter.AppInformation.Title} {_parameter.AppInformation.Year}";
                    }

                    translation = string.Format(translation, nameWithYear);
                    return translation;
                }

                translation = Language.GetTranslation("MinoDor.FirstTimeDiscount.Paragraph1Part1Fallback");
                return translation;
            }
        }

        public string Paragraph1Part2Text
        {
            get
            {
                var translation = Language.GetTranslation("MinoDor.FirstTimeDiscount.Paragraph1Part2");

                // Discount stays 0 until the background fetch stores an offer response, so the
                // fallback text shows first; the fetch re-raises this getter when it finishes.
                if (!string.IsNullOrEmpty(translation) && Discount > 0)
                {
                    translation = string.Format(translation, Discount);
                    return translation;
                }

                return Language.GetTranslation("MinoDor.FirstTimeDiscount.Paragraph1Part2Fallback");
            }
        }

        public string Paragraph1Part3Text
        {
            get
            {
                var translation = Language.GetTranslation("MinoDor.FirstTimeDiscount.Paragraph1Part3");

                // The price is formatted as currency with _cultureInfo. While the price is still
                // 0, this returns null instead of a fallback text.
                if (!string.IsNullOrEmpty(translation) && CurrentPrice > 0)
                {
                    translation = string.Format(translation, CurrentPrice.ToString("C", _cultureInfo));
                    return translation;
                }

                return null;
            }
        }

        /// <summary>
        /// TryFindResource gives null for a missing key, and the as cast gives null for a resource
        /// that is not a Style.
        /// </summary>
        public Style ButtonStyle => Application.Current.TryFindResource(DaysLeft == 0 ? "LicenseScreenExpiredButtonStyle" : "LicenseScreenButtonStyle") as Style;

        /// <summary>
        /// Reads 0 when no offer response has been stored.
        /// </summary>
        public int Discount => _offerPriceInformationResponse?.Discount ?? 0;

        public bool FirstTimeDiscount { get; }

        /// <summary>
        /// The parameter doubles as the base's price information, so the base constructor checks it
        /// and hooks its language before RetrievePriceInformation runs here.
        /// </summary>
        public LicenseScreenViewModel(LicenseScreenParameter parameter, ICytaLin log = null, bool firstTimeDiscount = false) : base(log, parameter)
        {
            _parameter = parameter;
            FirstTimeDiscount = firstTimeDiscount;
            RetrievePriceInformation();
        }

        protected override void Buy(object obj)
        {
            // The event name separates first-time-discount screens from the others and is recorded
            // before any link is opened.
            DrabeRex.DrabeRexFacade.AddLocalEventTelemetry("limitation_screens", FirstTimeDiscount ? "license_firsttime_clicked" : "license_clicked", false);

            // An override link takes precedence over the computed offer URL.
            if (!string.IsNullOrEmpty(_parameter.OverrideWebsiteLink))
            {
                InternetHelper.OpenUrl(_parameter.OverrideWebsiteLink);
            }
            else
            {
                // Dialog choice: any positive day count gives DaysLeftDonation; with zero or fewer
                // days, the first-time flag gives FirstTimeDiscount, otherwise
                // DaysLeftFunctionUpgrade. RetrievePriceInformation repeats the same choice, so
                // both must change together.
                var offerUrl = DiscountAndUrlHelper.GetOfferUrl(_parameter.AppInformation, DaysLeft > 0 ? Dialog.DaysLeftDonation : FirstTimeDiscount ? Dialog.FirstTimeDiscount : Dialog.DaysLeftFunctionUpgrade, DaysLeft);

                // When no URL comes back nothing is opened, but the screen still closes below.
                if (!string.IsNullOrEmpty(offerUrl))
                {
                    InternetHelper.OpenUrl(offerUrl);
                }
            }

            // Reached in every branch, so each Buy raises OnClose.
            Close();
        }

        protected override void LanguageChanged(LanguageMeta newLanguage)
        {
            InvokePropertyChanged(nameof(DaysLeftText));
            InvokePropertyChanged(nameof(Title));
            InvokePropertyChanged(nameof(Paragraph1Part1Text));
            InvokePropertyChanged(nameof(Paragraph1Part2Text));
            InvokePropertyChanged(nameof(Paragraph1Part3Text));
        }

        /// <summary>
        /// An override price is set synchronously with no remote request, so DefaultPrice stays 0
        /// and IsPriceOffer stays false.
        /// </summary>
        protected override void RetrievePriceInformation()
        {
            if(_parameter.OverridePrice > 0)
            {
                CurrentPrice = _parameter.OverridePrice;
            }
            else Task.Run(async () =>
            {
                // The constructor does not await this pool-thread work. Each failed request is
                // logged through the optional log, and the later steps still run with whatever
                // responses were stored.
                try
                {
                    _priceInformationResponse = await DiscountAndUrlHelper.GetPriceInformationAsync(_parameter.AppInformation);
                }
                catch (Exception ex)
                {
                    _log?.Error("Error while retrieving default price", ex);
                }

                try
                {
                    // An offer is requested only when the default response exists and reports no
                    // plus version.
                    if (_priceInformationResponse != null && !_priceInformationResponse.HasPlusVersion)
                    {
                        var appInformation = _parameter.AppInformation;
                        var dialog = DaysLeft > 0 ? Dialog.DaysLeftDonation : FirstTimeDiscount ? Dialog.FirstTimeDiscount : Dialog.DaysLeftFunctionUpgrade;

                        _offerPriceInformationResponse = await DiscountAndUrlHelper.GetOfferPriceInformationAsync(appInformation, dialog);
                    }
                }
                catch (Exception ex)
                {
                    _log?.Error("Error while retrieving current price", ex);
                }

                if (_priceInformationResponse != null)
                {
                    // Both prices are read from the yearly subscription EUR entry.
                    DefaultPrice = GetPriceForLicenseType(_priceInformationResponse.LicenseTypePriceInfo, Model.Pricing.Remote.Enums.LicenseType.SubscriptionYearly);
                }

                if (_offerPriceInformationResponse != null)
                {
                    // With a default of 50 and an offer of 40, IsPriceOffer becomes true; without
                    // an offer the current price copies the default and the flag stays false.
                    CurrentPrice = GetPriceForLicenseType(_offerPriceInformationResponse.LicenseTypePriceInfo, Model.Pricing.Remote.Enums.LicenseType.SubscriptionYearly);
                }
                else
                {
                    CurrentPrice = DefaultPrice;
                }

                // Discount and the paragraph texts are computed getters with no setter of their
                // own, so they are raised by hand once the responses are stored.
                InvokePropertyChanged(nameof(IsPriceOffer));
                InvokePropertyChanged(nameof(Discount));
                InvokePropertyChanged(nameof(Paragraph1Part1Text));
                InvokePropertyChanged(nameof(Paragraph1Part2Text));
                InvokePropertyChanged(nameof(Paragraph1Part3Text));
            });
        }
    }
}
