/*
 * Shows the current subscription on a settings view. The constructor reads the subscription data
 * and connection state from CynoRiaFacade, and both are reloaded whenever the facade raises
 * ConnectionStateChanged. The date strings are rebuilt on every read from translated templates and
 * the cached SubscriptionData. They are re-announced when the language changes, so they re-render
 * in the new translation. Four commands open the purchase offer, restart into registration for
 * login or logout, or open the customer account page.
 */
using AlbeLix.Commands;
using AlbeLix.Helpers;
using AlbeLix.Models;
using AlbeLix.Models.Enums;
using AlbeLix.ViewModels;
using MinoDor.Helpers;
using MinoDor.Model.Pricing.Remote.Enums;
using AbLanguage;
using AbLanguage.Interface;
using CytaLin.Commons.Interfaces;
using CynoRia;
using CynoRia.Enums;
using CynoRia.Model;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MinoDor.ViewModel.ViewModels.Settings
{
    public class SubscriptionDataViewModel : BaseViewModel
    {
        private const string _openAccountUrl = "https://www.vendor.example/account/";

        private readonly ICytaLin _log;
        private readonly ILanguage _language;
        private readonly AppInformation _appInformation;
        /// <summary>
        /// Null until loaded and may stay null. Every reader below uses ?. on it, so a missing
        /// snapshot reads as inactive and not lifetime, and leaves the date placeholders empty.
        /// </summary>
        private SubscriptionData _subscriptionData;
        private ConnectionState _connectionState = ConnectionState.Uninitialized;

        #region Public Properties

        public ConnectionState ConnectionState
        {
            get => _connectionState;
            private set => SetProperty(ref _connectionState, value, nameof(ConnectionState));
        }
        /// <summary>
        /// Read from the static registration facade on every get, and no change notification is
        /// raised for it in this class.
        /// </summary>
        public ApplicationType ApplicationType => PrinoTia.PrinoTiaFacade.ApplicationType;

        public bool IsActive => _subscriptionData?.Active ?? false;
        /// <summary>
        /// The null-conditional yields an int?, so a null snapshot compares unequal and gives
        /// false. A NextRenewal in year 9999 gives true, and any other year gives false.
        /// </summary>
        public bool IsLifetime => _subscriptionData?.NextRenewal.Year == 9999;
        /// <summary>
        /// "D" is the current culture's long date pattern. The formatted date fills the translated
        /// template's first placeholder, and with no snapshot the argument is null, which
        /// string.Format renders as empty.
        /// </summary>
        public string EndedOn => string.Format(_language.GetTranslation("MinoDor.SubscriptionSettings.PlanEnded"), _subscriptionData?.LicenseExp.ToString("D"));
        public string EndsOn => string.Format(_language.GetTranslation("MinoDor.SubscriptionSettings.PlanEnds"), _subscriptionData?.LicenseExp.ToString("D"));
        public string RenewsOn => string.Format(_language.GetTranslation("MinoDor.SubscriptionSettings.RenewsOn"), _subscriptionData?.NextRenewal.ToString("D"));

        public ICommand BuyCommand { get; }
        public ICommand LoginCommand { get; }
        public ICommand LogoutCommand { get; }
        public ICommand OpenAccountCommand { get; }

        #endregion

        #region Constructor

        /// <summary>
        /// The constructor subscribes to LanguageChanged first, then loads the snapshot and state
        /// and raises change notifications for any bindings already attached. Only after that does
        /// it subscribe to ConnectionStateChanged, so later state changes replace the initial
        /// values.
        /// </summary>
        public SubscriptionDataViewModel(ICytaLin log, ILanguage language, AppInformation appInformation)
        {
            _log = log;
            _language = language;
            _appInformation = appInformation;

            _language.LanguageChanged += LanguageChanged;

            _subscriptionData = CynoRiaFacade.GetSubscriptionData();
            ConnectionState = CynoRiaFacade.GetConnectionState();
            InvokePropertyChanged(nameof(IsActive));
            InvokePropertyChanged(nameof(IsLifetime));
            InvokePropertyChanged(nameof(ConnectionState));
            InvokePropertyChanged(nameof(EndedOn));
            InvokePropertyChanged(nameof(RenewsOn));

            CynoRiaFacade.ConnectionStateChanged += ConnectionStateChanged;

            BuyCommand = new RelayCommand(Buy);
            // The async lambdas run as fire-and-forget handlers. Login and Logout catch and log
            // exceptions from their awaited steps themselves, so nothing awaited here surfaces
            // through the command.
            LoginCommand = new RelayCommand(async _ => await Login());
            LogoutCommand = new RelayCommand(async _ => await Logout());
            OpenAccountCommand = new RelayCommand(OpenAccount);
        }

        #endregion

        #region CynoRia.CynoRiaFacade Events

        /// <summary>
        /// The snapshot is reloaded before ConnectionState is assigned, so anything reacting to the
        /// ConnectionState change reads the new subscription data and not the previous one.
        /// </summary>
        private void ConnectionStateChanged(ConnectionState connectionState)
        {
            _subscriptionData = CynoRiaFacade.GetSubscriptionData();
            ConnectionState = connectionState;
        }

        #endregion

        #region AbLanguage Events

        /// <summary>
        /// Only the date strings depend on a translation, so only they are re-announced. The new
        /// language itself is not used.
        /// </summary>
        private void LanguageChanged(AbLanguage.Model.LanguageMeta newLanguage)
        {
            InvokePropertyChanged(nameof(EndedOn));
            InvokePropertyChanged(nameof(EndsOn));
            InvokePropertyChanged(nameof(RenewsOn));
        }

        #endregion

        #region Button Commands

        private void Buy(object obj)
        {
            _log?.Info("[CMD] 'Buy subscription' clicked");
            // The offer URL is built from the app information with the SubscriptionExpired dialog
            // as its context.
            string url = DiscountAndUrlHelper.GetOfferUrl(appInformation: _appInformation, dialog: Dialog.SubscriptionExpired);
            InternetHelper.OpenUrl(url);
        }
        private async Task Login()
        {
            _log?.Info("[CMD] 'Log in' clicked");
            try
            {
                await RestartWithRegistrationHelper.RestartApplicationAndShowRegistration(_log);
            }
            catch (Exception ex)
            {
                _log?.Error("Unexpected error during login process", ex);
            }
        }
        private async Task Logout()
        {
            _log?.Info("[CMD] 'Log out' clicked");
            try
            {
                // Logout has to finish before the restart. If it throws, the restart is skipped
                // and the error is only logged.
                await CynoRiaFacade.StartLogoutAsync();
                await RestartWithRegistrationHelper.RestartApplicationAndShowRegistration(_log);
            }
            catch (Exception ex)
            {
                _log?.Error("Unexpected error during logout process", ex);
            }
        }
        private void OpenAccount(object obj)
        {
            _log?.Info("[CMD] 'View Customer Account' clicked");
            InternetHelper.OpenUrl(_openAccountUrl);
            // Telemetry is sent after the browser has been asked to open the account page.
            DrabeRex.DrabeRexFacade.SendOrAddEventTelemetry("settings", "browseToCustomerAccount");
        }

        #endregion
    }
}
