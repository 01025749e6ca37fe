/*
 * Static entry point that wires up the registration subsystem once and then runs the registration
 * flow. Compose builds the remote, local and email services, the RegistrationManager and the view
 * models, and places the view models in PrinoTiaVMContainer, where the registration windows read
 * them. StartRegistration must come after Compose. It opens a window for the configured type and
 * asks the registration view model for a status. It then shows the window modally unless the
 * status is Registered or Expired. The query methods delegate to the RegistrationManager, and all
 * shared state lives in static fields.
 */
using System;
using System.Globalization;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using AlbeLix.Helpers;
using AlbeLix.Interfaces;
using AlbeLix.Models;
using AlbeLix.Models.Enums;
using AbLanguage.Interface;
using CytaLin.Commons.Interfaces;
using CynoRia;
using CynoRia.Model;
using PrinoTia.Model.Enums;
using PrinoTia.View.Factories;
using PrinoTia.Model.Interfaces;
using PrinoTia.Model.Models;
using PrinoTia.Model.Providers;
using PrinoTia.Model.Providers.Interfaces;
using PrinoTia.Model.Registration;
using PrinoTia.Model.Registration.Enums;
using PrinoTia.Model.Registration.Local;
using PrinoTia.Model.Registration.Remote;
using PrinoTia.ViewModel.Factories;
using PrinoTia.ViewModel.Interfaces;
using PrinoTia.ViewModel.Interfaces.Pages;
using PrinoTia.ViewModel.Mediator.Interfaces;
using PrinoTia.ViewModel.ViewModels.Normal.Pages;
using DnsClient;
using PrinoTia.ViewModel.ViewModels.Normal;

namespace PrinoTia
{
    public static class PrinoTiaFacade
    {
        /// <summary>
        /// Guards the one-time composition in Compose and every read and write of
        /// _startRegistrationTask.
        /// </summary>
        private static readonly object _lockObject = new object();
        private static bool _isComposed = false;
        internal const string _licenseToken = "YOUR_LICENSE_TOKEN";
        private const string _registrationToken = "YOUR_REGISTRATION_TOKEN";
        internal const string _alnetorDataHubHost = "https://licensing.example/v1";
        internal const string _remoteLicenseHost = "https://licensing.example/v1/productlicenses";

        /// <summary>
        /// Set by ForceShowRegistrationWindow and reset right after the next Register call, so it
        /// affects only one registration run.
        /// </summary>
        private static bool _forceShowRegistration = false;
        /// <summary>
        /// Holds the registration run that is in progress and is null otherwise, so parallel
        /// StartRegistration callers await the same task instead of opening a second window.
        /// </summary>
        private static Task<RegistrationStatus> _startRegistrationTask;
        
        private static string _localAppDataPath;
        private static PrinoTiaType _registrationType;
        
        // Register Window
        private static System.Windows.Window _registrationWindow;

        private static CultureInfo _cultureInfo;
        private static AppInformation _appInformation;
        private static CancellationToken _cancellationToken;
        private static CancellationTokenSource _cancellationTokenSource;
        private static ICytaLin _log;
        private static IMediator _mediator;

        private static IRegistrationManager _registrationManager;

        private static IErrorViewModel _errorViewModel;
        private static ISuccessViewModel _successViewModel;
        private static IUnlockKeyViewModel _unlockKeyViewModel;
        private static IRegistrationViewModel _registrationViewModel;
        private static IEmailValidationProvider _emailValidationProvider;
        private static IUnlockKeyValidationProvider _unlockKeyValidationProvider;
        private static IOnlineRegistrationViewModel _onlineRegistrationViewModel;
        private static IRegistrationWindowViewModel _registrationWindowViewModel;
        private static IWaitingForActivationViewModel _waitingForActivationViewModel;
        private static IInitializingRegistrationViewModel _initializingRegistrationViewModel;
        private static ILanguage _language;
        private static RemoteLicenseService _remoteLicenseService;
        private static RemoteRegistrationService _remoteRegistrationService;
        private static ISettings _baseSettings;

        public static event EventHandler<ApplicationType> ApplicationTypeChanged;

        public static bool IsComposed => _isComposed;

        /// <summary>
        /// Falls back to ApplicationType.Single while Compose has not run and there is no manager.
        /// </summary>
        public static ApplicationType ApplicationType => _registrationManager?.ApplicationType ?? ApplicationType.Single;

        /// <summary>
        /// Runs only once: later calls, even with other arguments, return without changing
        /// anything. Order matters here: the RegistrationManager must exist before
        /// ComposeViewModels, because building the view models calls GetUserEmail, which reads the
        /// user through the manager.
        /// </summary>
        public static void Compose(AppInformation appInformation, ICytaLin log, ILanguage language, PrinoTiaType registrationType = PrinoTiaType.Normal, string localRegistrationPath = "", CynoRiaConfiguration? configuration = null, OnlineCheckConfiguration? onlineCheckConfiguration = null, HttpClient httpClient = null, ISettings settings = null)
        {
            lock (_lockObject)
            {
                if (_isComposed)
                {
                    return;
                }

                _baseSettings = settings;

                _appInformation = appInformation;
                _log = log;
                _language = language;
                // This culture is passed to Register and GetRegistrationStatus; the invariant
                // culture is used when no language is selected.
                _cultureInfo = _language.SelectedLanguage?.CultureInfo ?? CultureInfo.InvariantCulture;
                _registrationType = registrationType;

                _mediator = new ViewModel.Mediator.Mediator();

                // An empty or whitespace path falls back to the company folder under local app
                // data, derived from CompanyName.
                if (string.IsNullOrWhiteSpace(localRegistrationPath))
                {
                    _localAppDataPath = ApplicationPathHelper.GetCompanyLocalAppDataPath(appInformation.CompanyName);
                }
                else
                {
                    _localAppDataPath = localRegistrationPath;
                }

                // The CynoRia facade is composed only for the Login type, with the configuration
                // passed in.
                if (registrationType == PrinoTiaType.Login)
                {
                    CynoRiaFacade.Compose(_log, configuration!, appInformation, onlineCheckConfiguration, httpClient);
                }

                _unlockKeyValidationProvider = new UnlockKeyValidationProvider();
                _remoteLicenseService = new RemoteLicenseService(_log, new RemoteLicenseEndpoint(RemoteHostSetting.Resolve(_remoteLicenseHost), _licenseToken));
                _remoteRegistrationService = new RemoteRegistrationService(_log, new RemoteRegistrationEndpoint(RemoteHostSetting.Resolve(_alnetorDataHubHost), _registrationToken));
                _emailValidationProvider = new EmailValidationProvider(_log, options => new LookupClient(options));
                _registrationManager = new RegistrationManager(
                    _remoteLicenseService,
                    _remoteRegistrationService,
                    new LocalRegistrationService(new LocalRegistrationEndpoint(_localAppDataPath), new RegistrationTimeProvider()), _emailValidationProvider, new TrialCalculationProvider(new RegistrationTimeProvider()), _log);

                _cancellationTokenSource = new CancellationTokenSource();
                _cancellationToken = _cancellationTokenSource.Token;

                // Re-raises the manager's event from this static class with the original sender,
                // so callers can subscribe without holding the manager.
                _registrationManager.ApplicationTypeChanged += (sender, type) =>
                {
                    ApplicationTypeChanged?.Invoke(sender, type);
                };

                ComposeViewModels();
                // Set only after every step above has succeeded; if a constructor throws,
                // _isComposed stays false and Compose can be called again.
                _isComposed = true;
            }
        }

        /// <summary>
        /// Replaces the container contents with fresh instances. Clear is needed because
        /// PrinoTiaVMContainer.Add throws on a key that is already present. Each Add is keyed by
        /// the field's declared interface type, which is what the windows later ask for.
        /// </summary>
        private static void ComposeViewModels()
        {
            CreateViewModelInstances();

            PrinoTiaVMContainer.Clear();

            PrinoTiaVMContainer.Add(_errorViewModel);
            PrinoTiaVMContainer.Add(_successViewModel);
            PrinoTiaVMContainer.Add(_unlockKeyViewModel);
            PrinoTiaVMContainer.Add(_registrationViewModel);
            PrinoTiaVMContainer.Add(_onlineRegistrationViewModel);
            PrinoTiaVMContainer.Add(_registrationWindowViewModel);
            PrinoTiaVMContainer.Add(_waitingForActivationViewModel);
            PrinoTiaVMContainer.Add(_initializingRegistrationViewModel);
        }

        private static void CreateViewModelInstances()
        {
            // The contact URL is built once, with the email known at composition time, and is
            // shared by every view model that takes one.
            var contactUrl = ApplicationContactHelper.GetContactUrl(ApplicationContactHelper.Dialog.LicenseRegistration, _appInformation, GetUserEmail());

            _errorViewModel = new ErrorViewModel(_log, _mediator, contactUrl, _language);
            _successViewModel = new SuccessViewModel(_mediator, _language);
            _unlockKeyViewModel = new UnlockKeyViewModel(_unlockKeyValidationProvider, _mediator, _log, _registrationManager, _appInformation, _language, contactUrl);
            _registrationViewModel = RegistrationViewModelFactory.GetNewRegistrationViewModel(_registrationType, _appInformation, _log, _mediator, _registrationManager, contactUrl, _emailValidationProvider, _language, _baseSettings);

            // Lets the view model close whichever registration window the facade currently holds.
            _registrationViewModel.CloseRegistrationWindowHandler += CloseRegistrationWindowHandler;

            _registrationWindowViewModel = RegistrationWindowFactory.GetNewRegistrationWindowViewModel(_registrationType, _mediator);
            _onlineRegistrationViewModel = RegistrationViewModelFactory.GetNewOnlineRegistrationViewModel(_registrationType, _registrationManager, _emailValidationProvider, _mediator, _log, _appInformation, _language, contactUrl);
            _waitingForActivationViewModel = new WaitingForActivationViewModel(_log, _mediator, _registrationManager, _remoteRegistrationService, contactUrl, _appInformation, _language);
            _initializingRegistrationViewModel = new InitializingRegistrationViewModel();
        }

        /// <summary>
        /// Does nothing when no window is held.
        /// </summary>
        private static void CloseRegistrationWindowHandler(object? sender, RegistrationStatus e)
        {
            _registrationWindow?.Close();
        }

        /// <summary>
        /// CheckComposed runs before the lock and throws InvalidOperationException if Compose has
        /// not been called. While a run is in progress, the same task is returned, so repeated
        /// calls share one result and one window.
        /// </summary>
        public static Task<RegistrationStatus> StartRegistration()
        {
            CheckComposed(nameof(StartRegistration));

            lock (_lockObject)
            {
                if (_startRegistrationTask != null)
                {
                    return _startRegistrationTask;
                }

                _startRegistrationTask = StartRegistrationInternalAsync();

                return _startRegistrationTask;
            }
        }

        private static async Task<RegistrationStatus> StartRegistrationInternalAsync()
        {
            try
            {
                // A window left over from an earlier run is closed first, so the facade holds only
                // one registration window at a time.
                CloseRegistrationWindowIfOpen();
                // The window constructors read view models from PrinoTiaVMContainer, so
                // ComposeViewModels must have run.
                _registrationWindow = RegistrationWindowFactory.GetNewRegistrationWindowInstance(_registrationType);
                _registrationWindow!.Title = _appInformation?.Title;
                // Clears the online form, so values typed during an earlier run do not reappear.
                _onlineRegistrationViewModel.ClearForm();
            
                // In Login mode the window is forced on first start. For example, IsFirstStart
                // true gives true, while null settings give false.
                var forceLoginFirstStartWindow = _registrationType == PrinoTiaType.Login && _baseSettings?.IsFirstStart == true;
                var status = await _registrationViewModel.Register(_cultureInfo, _forceShowRegistration || forceLoginFirstStartWindow);
                // The forced flag is spent by this run, whatever status came back.
                _forceShowRegistration = false;
                // Registered and Expired skip the dialog and are returned as is; every other
                // status shows the modal window and then re-reads the status.
                if (status != RegistrationStatus.Registered && status != RegistrationStatus.Expired)
                {
                    ShowRegistrationWindowDialog();
                    if (forceLoginFirstStartWindow)
                    {
                        // First start is recorded as done and saved only after the dialog has
                        // closed.
                        _baseSettings!.IsFirstStart = false;
                        _baseSettings.Save();
                    }

                    // The dialog may have changed the registration, so the status is read again
                    // instead of reusing the earlier value.
                    status = await _registrationViewModel.GetRegistrationStatus(_cultureInfo);
                }

                return status;
            }
            finally
            {
                // Clearing in finally also happens on exceptions, so the next StartRegistration
                // starts a new run.
                lock (_lockObject)
                {
                    _startRegistrationTask = null;
                }
            }
        }

        /// <summary>
        /// Hides the window before closing it, and logs instead of throwing if closing fails. The
        /// field is reset to null in every case, so a failed close never blocks a new window.
        /// </summary>
        private static void CloseRegistrationWindowIfOpen()
        {
            if (_registrationWindow == null)
            {
                return;
            }

            try
            {
                if (_registrationWindow.IsVisible)
                {
                    _registrationWindow.Hide();
                }

                _registrationWindow.Close();
            }
            catch (Exception ex)
            {
                _log?.Warn("Failed to close an existing registration window before opening a new one.", ex);
            }
            finally
            {
                _registrationWindow = null;
            }
        }

        private static void ShowRegistrationWindowDialog()
        {
            if (_registrationWindow == null)
            {
                return;
            }

            // WPF throws InvalidOperationException when ShowDialog is called on a window that is
            // already visible, so the window is hidden first.
            if (_registrationWindow.IsVisible)
            {
                _log?.Warn("Registration window was already visible before ShowDialog. Hiding it first.");
                _registrationWindow.Hide();
            }

            // Blocks until the window closes; only then does StartRegistrationInternalAsync go on
            // to re-read the status.
            _registrationWindow.ShowDialog();
        }
        
        /// <summary>
        /// Takes effect on the next StartRegistration run only.
        /// </summary>
        public static void ForceShowRegistrationWindow()
        {
            _forceShowRegistration = true;
        }
        
        /// <summary>
        /// Only Registered maps to true; Expired and every other status give false.
        /// </summary>
        public static async Task<bool> StartRegistrationBoolean()
        {
            var status = await StartRegistration();
            return status == RegistrationStatus.Registered;
        }

        /// <summary>
        /// Calls Register without forcing the window and opens no window from here.
        /// </summary>
        public static void StartRegistrationWithoutWindow()
        {
            CheckComposed(nameof(StartRegistrationWithoutWindow));

            _registrationViewModel.Register(_cultureInfo, false);
        }

        /// <summary>
        /// The trial length defaults to 30 days and is passed to the manager, which computes the
        /// days that remain.
        /// </summary>
        public static int TrialDaysLeft(int days = 30)
        {
            CheckComposed(nameof(TrialDaysLeft));

            return _registrationManager.GetDaysUntilTrialExpires(_appInformation, days);
        }

        public static int GetDaysUntilLicenseExpires()
        {
            CheckComposed(nameof(GetDaysUntilLicenseExpires));

            return _registrationManager.GetDaysUntilLicenseExpires(_appInformation);
        }

        /// <summary>
        /// Needs no Compose: returns null before the manager exists and an empty string when the
        /// manager has no user.
        /// </summary>
        public static string GetUserId()
        {
            if (_registrationManager == null)
            {
                return null;
            }

            User user = _registrationManager.GetUser();
            return user != null ? user.AbUserId : string.Empty;
        }

        /// <summary>
        /// Returns null before the manager exists and an empty string when there is no user. Having
        /// no CheckComposed call lets CreateViewModelInstances call it while Compose is still
        /// running.
        /// </summary>
        public static string GetUserEmail()
        {
            if (_registrationManager == null)
            {
                return null;
            }

            User user = _registrationManager.GetUser();
            return user != null ? user.Email : string.Empty;
        }

        public static void SetApplicationType(ApplicationType applicationType)
        {
            CheckComposed(nameof(SetApplicationType));

            _registrationManager.SetApplicationType(applicationType);
        }

        /// <summary>
        /// CallerMemberName fills in the calling method. For example, an early TrialDaysLeft call
        /// throws with the message "Call Compose() before TrialDaysLeft()".
        /// </summary>
        private static void CheckComposed([System.Runtime.CompilerServices.CallerMemberName] string callerName = "")
        {
            if (!_isComposed)
            {
                throw new InvalidOperationException($"Call {nameof(Compose)}() before {callerName}()");
            }
        }
    }
}
