/*
 * Drives a subscription-state screen. The title and description come from keys on the parameter,
 * and the description carries the expiration date when the subscription is expiring. One command
 * switches the application to restricted mode and closes. Another opens the renewal URL and then
 * an optional callback, and a third runs an optional post-renewal callback before closing. The
 * price base is used only for language, logging and closing, and the buy and price-retrieval
 * overrides do nothing.
 */
using AlbeLix.Commands;
using AlbeLix.Helpers;
using MinoDor.Model.SubscriptionScreen;
using AbLanguage.Model;
using CytaLin.Commons.Interfaces;
using PrinoTia;
using System;
using System.Windows;
using System.Windows.Input;

namespace MinoDor.ViewModel.ViewModels
{
    public class SubscriptionScreenViewModel : PriceInformationBaseViewModel
    {
        private const string _fallbackIconKey = "ExpiredWarningIcon";

        private readonly SubscriptionScreenParameter _parameter;

        /// <summary>
        /// FindResource throws if the resource for the chosen key is missing, including the
        /// fallback key.
        /// </summary>
        public object DialogIcon => Application.Current.FindResource(_parameter.DialogIconKey ?? _fallbackIconKey);

        public string DescriptionText => GetDescriptionText();

        private string GetDescriptionText()
        {
            var translation = Language.GetTranslation(_parameter.DescriptionKey);

            // The date goes in through ToShortDateString, which follows the current thread culture
            // rather than _cultureInfo; without Expiring or a date, the raw translation is
            // returned.
            if (_parameter.Expiring && _parameter.SubscriptionExpirationDate.HasValue)
            {
                translation = string.Format(translation, _parameter.SubscriptionExpirationDate.Value.ToShortDateString());
            }

            return translation;
        }

        public bool Expired => _parameter.Expired;

        public bool Renewed => _parameter.Renewed;

        public string TitleText => Language.GetTranslation(_parameter.TitleKey);

        public ICommand ContinueRestrictedApplicationTypeCommand { get; }

        public ICommand OpenWebsiteUrlCommand { get; }

        public ICommand PostRenewalActionCommand { get; }

        public SubscriptionScreenViewModel(SubscriptionScreenParameter parameter, ICytaLin log = null) : base(log, parameter)
        {
            Guard.ThrowIfNull(parameter, nameof(parameter));

            _parameter = parameter;

            InvokePropertyChanged(nameof(DescriptionText));
            InvokePropertyChanged(nameof(TitleText));

            // The open command is enabled only while RenewalUrl is not null or whitespace.
            OpenWebsiteUrlCommand = new RelayCommand(OpenWebsiteUrl, CanOpenWebsiteUrl);
            ContinueRestrictedApplicationTypeCommand = new RelayCommand(RestrictedApplicationType);
            PostRenewalActionCommand = new RelayCommand(PostRenewalAction);
        }

        private void RestrictedApplicationType(object obj)
        {
            // The application type is switched before the screen closes through the same command
            // the close button uses.
            PrinoTiaFacade.SetApplicationType(AlbeLix.Models.Enums.ApplicationType.RESTRICTED);
            CloseCommand?.Execute(null);
        }

        private void OpenWebsiteUrl(object obj)
        {
            try
            {
                InternetHelper.OpenUrl(_parameter.RenewalUrl);
                // The post-open callback runs only if OpenUrl does not throw; a failure in either
                // call is logged.
                _parameter.PostOpenWebsiteUrlAction?.Invoke();
            }
            catch (Exception ex)
            {
                _log?.Error("Error while opening renewal url", ex);
            }
        }

        private void PostRenewalAction(object obj)
        {
            // The inner catch logs a failing callback, and the finally closes the screen whether
            // or not the callback threw.
            try
            {
                try
                {
                    _parameter.PostRenewalAction?.Invoke();
                }
                catch (Exception ex)
                {
                    _log?.Error("Error while executing post renewal action", ex);
                }
            }
            finally
            {
                CloseCommand?.Execute(null);
            }
        }

        private bool CanOpenWebsiteUrl(object obj)
        {
            return !string.IsNullOrWhiteSpace(_parameter.RenewalUrl);
        }

        protected override void Buy(object obj)
        {
        }

        /// <summary>
        /// Only the title and description depend on the language on this screen.
        /// </summary>
        protected override void LanguageChanged(LanguageMeta newLanguage)
        {
            InvokePropertyChanged(nameof(DescriptionText));
            InvokePropertyChanged(nameof(TitleText));
        }

        protected override void RetrievePriceInformation() { }
    }
}
