/*
 * Shared base for price-showing screens. It validates the price information, subscribes to that
 * information's language events, and exposes a current and a default price with a derived offer
 * flag. The constructor wires the Buy and Close commands; subclasses implement Buy and the
 * language reaction, while Close raises OnClose for the owning view. Subclasses fill the protected
 * response fields and prices from RetrievePriceInformation, which they must call themselves
 * because the base never does.
 */
using AlbeLix.Commands;
using AlbeLix.Helpers;
using AlbeLix.ViewModels;
using MinoDor.Model.Interfaces;
using MinoDor.Model.Pricing.Remote.Enums;
using MinoDor.Model.Pricing.Remote.Models;
using AbLanguage;
using AbLanguage.Interface;
using AbLanguage.Model;
using CytaLin.Commons.Interfaces;
using System;
using System.Globalization;
using System.Windows.Input;

namespace MinoDor.ViewModel.ViewModels
{
    public abstract class PriceInformationBaseViewModel : BaseViewModel
    {
        protected readonly ICytaLin _log;
        protected readonly IPriceInformation _priceInformation;
        /// <summary>
        /// Subclasses format currency with this culture, so "C" renders euros with German
        /// separators.
        /// </summary>
        protected CultureInfo _cultureInfo = new CultureInfo("de-DE");

        protected OfferPriceInformationResponse _offerPriceInformationResponse;
        protected PriceInformationResponse _priceInformationResponse;

        private ILanguage _language;
        private double _currentPrice = 0;
        private double _defaultPrice = 0;

        public ILanguage Language
        {
            get => _language;
            // The handler moves from the old instance to the new one, so only the current language
            // raises LanguageChanged here; assigning the same instance again detaches and
            // re-attaches once.
            set
            {
                if (_language != null)
                {
                    _language.LanguageChanged -= LanguageChanged;
                }

                _language = value;

                if (_language != null)
                {
                    _language.LanguageChanged += LanguageChanged;
                }
            }
        }

        public double CurrentPrice
        {
            get => _currentPrice;
            set
            {
                SetProperty(ref _currentPrice, value);
                // IsPriceOffer depends on both prices, so each price setter re-raises it.
                InvokePropertyChanged(nameof(IsPriceOffer));
            }
        }

        public double DefaultPrice
        {
            get => _defaultPrice;
            set
            {
                SetProperty(ref _defaultPrice, value);
                InvokePropertyChanged(nameof(IsPriceOffer));
            }
        }

        /// <summary>
        /// True only when both prices are non-zero and differ; for example 40 against 50 is an
        /// offer, while 50 against 50 or 0 against 50 is not.
        /// </summary>
        public bool IsPriceOffer => CurrentPrice != 0 && DefaultPrice != 0 && CurrentPrice != DefaultPrice;

        public event EventHandler OnClose;
        public ICommand BuyCommand { get; }
        public ICommand CloseCommand { get; }

        public PriceInformationBaseViewModel(
            ICytaLin log,
            IPriceInformation priceInformation)
        {
            Guard.ThrowIfNull(priceInformation, nameof(priceInformation));
            Guard.ThrowIfNull(priceInformation.AppInformation, nameof(priceInformation.AppInformation));
            // Language must be non-null because the setter below subscribes to its event.
            Guard.ThrowIfNull(priceInformation.Language, nameof(priceInformation.Language));

            _log = log;
            _priceInformation = priceInformation;
            // Assigned through the setter so that the LanguageChanged handler is attached.
            Language = _priceInformation.Language;

            InitCultureInfo();

            BuyCommand = new RelayCommand(Buy);
            CloseCommand = new RelayCommand(Close);
        }

        /// <summary>
        /// Returns the EUR amount of the entry for the requested license type; any other enum value
        /// throws NotSupportedException.
        /// </summary>
        protected static double GetPriceForLicenseType(LicenseTypePriceInfo info, LicenseType licenseType)
        {
            return licenseType switch
            {
                LicenseType.CurrentVersion => info.CurrentVersion.EUR,
                LicenseType.SubscriptionYearly => info.SubscriptionYearly.EUR,
                LicenseType.Lifetime => info.Lifetime.EUR,
                _ => throw new NotSupportedException("Unknown pricing license type provided")
            };
        }

        protected abstract void Buy(object obj);

        /// <summary>
        /// Adapter that lets the parameterless Close back a command.
        /// </summary>
        protected void Close(object obj) => Close();

        protected void Close()
        {
            // With no listener attached, closing has no effect.
            OnClose?.Invoke(this, EventArgs.Empty);
        }

        protected abstract void LanguageChanged(LanguageMeta newLanguage);

        private void InitCultureInfo()
        {
        }

        /// <summary>
        /// The base never calls this; each subclass decides when, for example from its own
        /// constructor.
        /// </summary>
        protected abstract void RetrievePriceInformation();
    }
}
