/*
 * Drives the registration window for login-based licensing. Register and GetRegistrationStatus
 * first ask CynoRiaFacade whether a login is valid, then fall back to the online lite registration
 * when that feature is on. They record the outcome on the registration manager as the Paid, Free
 * or Unknown application type. Page switches arrive as mediator tokens from the page view models
 * and all go through SetSelectedView, which sets SelectedView through a dispatcher. A settings
 * object, when given, decides whether a successful login still shows the online registration step
 * on first start.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows.Threading;
using AlbeLix.Helpers;
using AlbeLix.Models;
using AlbeLix.Models.Enums;
using AlbeLix.ViewModels;
using CytaLin.Commons.Interfaces;
using CynoRia;
using CynoRia.Enums;
using PrinoTia.Model.Interfaces;
using PrinoTia.Model.Registration.Enums;
using PrinoTia.ViewModel.Interfaces;
using PrinoTia.ViewModel.Mediator.Interfaces;

namespace PrinoTia.ViewModel.ViewModels.Login
{
    public sealed class LoginRegistrationViewModel : BaseViewModel, IDisposable, IRegistrationViewModel
    {
        #region Variables

        private readonly ICytaLin _log;
        private readonly IRegistrationManager _registrationManager;
        private readonly AppInformation _appInformation;
        private readonly IMediator _mediator;
        /// <summary>
        /// Optional; when null, every run counts as a first start for the online registration step.
        /// </summary>
        private readonly AlbeLix.Interfaces.ISettings _baseSettings;
        private string _selectedView;
        /// <summary>
        /// Set around the online call in Register or GetRegistrationStatus, and read by
        /// CloseRegistration to cancel it.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        public string SelectedView
        {
            get => _selectedView;
            set => SetProperty(ref _selectedView, value);
        }

        #endregion

        #region Event

        public event EventHandler<RegistrationStatus> CloseRegistrationWindowHandler = (_, _) => { };

        #endregion

        #region Constructor

        public LoginRegistrationViewModel(AppInformation appInformation, ICytaLin log, IMediator mediator, IRegistrationManager registration, AlbeLix.Interfaces.ISettings baseSettings = null)
        {
            Guard.ThrowIfNull(appInformation, nameof(appInformation));
            Guard.ThrowIfNull(log, nameof(log));
            Guard.ThrowIfNull(mediator, nameof(mediator));
            Guard.ThrowIfNull(registration, nameof(registration));

            _log = log;
            _registrationManager = registration;
            _appInformation = appInformation;
            _mediator = mediator;
            _baseSettings = baseSettings;

            _mediator.Register(nameof(ShowPleaseWaitView), ShowPleaseWaitView);
            _mediator.Register("ShowWaitingForActivation", ShowWaitingForActivationView);
            _mediator.Register(nameof(ShowOnlineRegistrationView), ShowOnlineRegistrationView);
            // Failed logins send this token, which brings back the login page rather than the
            // plain online registration form.
            _mediator.Register("ReturnToLoginOnlineRegistrationView", ShowLoginOnlineRegistrationView);
            _mediator.Register(nameof(ShowSuccessView), ShowSuccessView);
            _mediator.Register(nameof(ShowUnlockKeyView), ShowUnlockKeyView);
            _mediator.Register("ShowFatalErrorView", ShowFatalError);
            _mediator.Register("ShowSoftErrorView", ShowSoftError);
            _mediator.Register("CloseOnlineRegistrationWindow", CloseRegistrationWindow);
            // nameof yields "CloseRegistration", and only the object overload fits Action<object>,
            // so this notification cancels and also stops activation polling.
            _mediator.Register(nameof(CloseRegistration), CloseRegistration);

            SetSelectedView(nameof(RegistrationPage.PleaseWaitView));
        }

        /// <summary>
        /// Callers include continuations after awaited login and registration calls. The bound
        /// property is therefore set through the UI dispatcher when one is known, else through the
        /// current thread's dispatcher, using InvokeIfRequired.
        /// </summary>
        private void SetSelectedView(string view)
        {
            Dispatcher uiDispatcher = DispatcherHelper.GetUiDispatcher() ?? Dispatcher.CurrentDispatcher;
            if (uiDispatcher == null)
            {
                return;
            }

            DispatcherHelper.InvokeIfRequired(uiDispatcher, () => SelectedView = view);
        }

        #endregion

        /// <summary>
        /// Cancelling a source already disposed throws ObjectDisposedException, which is swallowed
        /// here; a null field is skipped.
        /// </summary>
        public void CloseRegistration()
        {
            try
            {
                _cancellationTokenSource?.Cancel();
            }
            catch (ObjectDisposedException) { }
        }

        private void CloseRegistration(object obj)
        {
            CloseRegistration();
            _mediator.NotifyColleagues("StopPollingForActivation");
        }

        private void CloseRegistrationWindow(object obj)
        {
            // Reports Registered, whatever status came with the notification.
            CloseRegistrationWindowHandler?.Invoke(this, RegistrationStatus.Registered);
        }

        /// <summary>
        /// Start the registration process
        /// </summary>
        /// <param name="cultureInfo"></param>
        /// <param name="skipChecks"></param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task<RegistrationStatus> Register(CultureInfo cultureInfo, bool skipChecks = false)
        {
            Guard.ThrowIfNull(cultureInfo, nameof(cultureInfo));

            // The application type is reset to Unknown first, so a result from an earlier run
            // cannot survive a run that sets none, such as one with skipChecks.
            _registrationManager.SetApplicationType(ApplicationType.Unknown);

            // skipChecks goes straight to the login page without contacting the login service.
            if (skipChecks)
            {
                SetViewBasedOnRegistrationStatus(RegistrationStatus.Unregistered);
                return RegistrationStatus.Unregistered;
            }

            // 1. Check login
            LoginResult checkLoginResult = await CynoRiaFacade.CheckLogin();
            // A valid login means a paid application. The page changes only on a first start;
            // otherwise this method leaves the current page as it is.
            if (checkLoginResult == LoginResult.Success)
            {
                _registrationManager.SetApplicationType(ApplicationType.Paid);

                if (ShouldShowLoginFirstStartOnlineRegistrationStep())
                {
                    ShowOnlineRegistrationView(null);
                }

                return RegistrationStatus.Registered;
            }

            // 1.1 expired license
            if (checkLoginResult == LoginResult.Expired)
            {
                // An expired login still marks the application as paid and returns Expired without
                // changing the page.
                _registrationManager.SetApplicationType(ApplicationType.Paid);
                return RegistrationStatus.Expired;
            }

            // 2. Check lite version
            if (_appInformation.Features.LiteRegistration)
            {
                RegistrationStatus registrationStatus;

                // A login without a subscription counts as Registered in the restricted Free mode,
                // with no online call. For example, NotPremium on a first start then shows the
                // online registration form, and otherwise the success page.
                if (checkLoginResult == LoginResult.NotPremium)
                {
                    _log.Debug("User logged in but without subscription. Starting restricted version");
                    _registrationManager.SetApplicationType(ApplicationType.Free);
                    registrationStatus = RegistrationStatus.Registered;
                }
                else
                {
                    using (_cancellationTokenSource = new CancellationTokenSource())
                    {
                        registrationStatus = await _registrationManager.RegisterProgramOnline(
                            _appInformation,
                            cultureInfo,
                            _cancellationTokenSource.Token);
                    }

                    if (registrationStatus == RegistrationStatus.Registered)
                    {
                        _registrationManager.SetApplicationType(ApplicationType.Free);
                    }

                    // Clearing the field after the using block keeps CloseRegistration from
                    // reaching a disposed source.
                    _cancellationTokenSource = null;
                }

                SetViewBasedOnRegistrationStatus(registrationStatus);
                return registrationStatus;
            }

            // 3. Default case, no license
            SetViewBasedOnRegistrationStatus(RegistrationStatus.Unregistered);
            return RegistrationStatus.Unregistered;
        }

        /// <summary>
        /// Define which view should be shown based on a registration status
        /// </summary>
        /// <param name="status"></param>
        public void SetViewBasedOnRegistrationStatus(RegistrationStatus status)
        {
            // Registered shows the online registration step on a first start and the success page
            // otherwise. WaitingForActivation pushes the user and starts polling before showing
            // its page. Unregistered and every other value, including Expired, lead to the login
            // page.
            switch (status)
            {
                case RegistrationStatus.Registered:
                    if (ShouldShowLoginFirstStartOnlineRegistrationStep())
                    {
                        ShowOnlineRegistrationView(null);
                    }
                    else
                    {
                        ShowSuccessView(null);
                    }
                    break;
                case RegistrationStatus.WaitingForActivation:
                    _mediator.NotifyColleagues("RefreshUserInstance", _registrationManager.GetUser());
                    _mediator.NotifyColleagues("StartPollingForActivation");
                    ShowWaitingForActivationView(null);
                    break;
                case RegistrationStatus.Unregistered:
                default:
                    ShowLoginOnlineRegistrationView(null);
                    break;
            }
        }

        /// <summary>
        /// Check registration status
        /// </summary>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task<RegistrationStatus> GetRegistrationStatus(CultureInfo cultureInfo)
        {
            // Same decision as Register but without any page changes; an Expired login is not
            // handled separately here and falls through to the lite check.
            _registrationManager.SetApplicationType(ApplicationType.Unknown);

            // 1. Check login
            LoginResult checkLoginResult = await CynoRiaFacade.CheckLogin();
            if (checkLoginResult == LoginResult.Success)
            {
                _registrationManager.SetApplicationType(ApplicationType.Paid);
                return RegistrationStatus.Registered;
            }

            // 2. Check lite version
            if (_appInformation.Features.LiteRegistration)
            {
                using (_cancellationTokenSource = new CancellationTokenSource())
                {
                    // This source stays referenced after disposal, which is why CloseRegistration
                    // ignores ObjectDisposedException.
                    RegistrationStatus status = await _registrationManager.RegisterProgramOnline(_appInformation, cultureInfo, _cancellationTokenSource.Token);

                    // A registration still waiting for activation runs restricted as a confirmed one.
                    if (status is RegistrationStatus.Registered or RegistrationStatus.WaitingForActivation)
                    {
                        _registrationManager.SetApplicationType(ApplicationType.Free);
                    }

                    return status;
                }
            }

            // 3. Default case, no license
            return RegistrationStatus.Unregistered;
        }

        public void ShowWaitingForActivationView(object obj)
        {
            SetSelectedView(nameof(RegistrationPage.WaitingForActivationView));
        }

        public void ShowSoftError(object obj)
        {
            SetSelectedView(nameof(RegistrationPage.ErrorView));
        }

        public void ShowFatalError(object obj)
        {
            SetSelectedView(nameof(RegistrationPage.ErrorView));
        }

        public void ShowSuccessView(object obj)
        {
            SetSelectedView(nameof(RegistrationPage.SuccessView));
        }

        public void ShowUnlockKeyView(object obj)
        {
            SetSelectedView(nameof(RegistrationPage.UnlockKeyView));
        }

        public void ShowPleaseWaitView(object obj)
        {
            SetSelectedView(nameof(RegistrationPage.PleaseWaitView));
        }

        /// <summary>
        /// Show the online registration view
        /// </summary>
        /// <param name="obj">When set to <see langword="true" /> it might skip the online registration view or show the success view based on <see cref="IRegistrationManager.GotRegisteredAlready"/></param>
        public void ShowOnlineRegistrationView(object obj)
        {
            // Only a boolean true, as sent by the continue-free command, asks for the skip, and
            // the skip happens only when the manager reports an earlier registration. For example,
            // true with no earlier registration and a null argument both show the online
            // registration form.
            if (obj is bool skipIfPossible
                && skipIfPossible
                && _registrationManager.GotRegisteredAlready(_appInformation))
            {
                // User has already been registered => No need to show the login registration view
                SetSelectedView(nameof(RegistrationPage.SuccessView));
            }
            else
            {
                SetSelectedView(nameof(RegistrationPage.OnlineRegistrationView));
            }
        }

        private void ShowLoginOnlineRegistrationView(object obj)
        {
            SetSelectedView(nameof(RegistrationPage.LoginOnlineRegistrationView));
        }

        /// <summary>
        /// Missing settings count as a first start, so the online registration step is then shown
        /// after every successful login.
        /// </summary>
        private bool ShouldShowLoginFirstStartOnlineRegistrationStep()
        {
            return _baseSettings?.IsFirstStart ?? true;
        }

        /// <summary>
        /// Disposing only cancels a running online call.
        /// </summary>
        public void Dispose()
        {
            CloseRegistration();
        }
    }
}
