/*
 * Drives the registration window for key-based licensing. It listens on the shared mediator for
 * page-switch and close requests, decides a registration status from the local license check and
 * the optional online registration, and exposes the chosen page as the SelectedView string. Page
 * view models never call this class directly; they send tokens such as "ShowSuccessView", and the
 * handlers registered in the constructor switch the page. The window starts on the please-wait
 * page and stays there until Register or GetRegistrationStatus has been awaited. CloseRegistration
 * cancels the online call those two methods started through the shared token source.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using AlbeLix.Helpers;
using AlbeLix.Models;
using AlbeLix.ViewModels;
using CytaLin.Commons.Interfaces;
using PrinoTia.Model.Interfaces;
using PrinoTia.Model.Registration.Enums;
using PrinoTia.Model.Registration.Remote.Enums;
using PrinoTia.ViewModel.Interfaces;
using PrinoTia.ViewModel.Mediator.Interfaces;
using PrinoTia.ViewModel.ViewModels.License.Pages;

namespace PrinoTia.ViewModel.ViewModels.License
{
    public sealed class LicenseRegistrationViewModel : BaseViewModel, IDisposable, IRegistrationViewModel
    {
        #region Variables

        private readonly ICytaLin _log;
        private readonly IRegistrationManager _registrationManager;
        private readonly AppInformation _appInformation;
        private readonly IMediator _mediator;
        private string _selectedView;
        /// <summary>
        /// Holds the source created by the last Register or GetRegistrationStatus call so
        /// CloseRegistration can cancel its RegisterProgramOnline call. After the using block ends,
        /// the field still points at the disposed source.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Carries a RegistrationPage member name produced with ToString, not the enum value
        /// itself.
        /// </summary>
        public string SelectedView
        {
            get => _selectedView;
            set => SetProperty(ref _selectedView, value);
        }

        #endregion

        #region Event

        /// <summary>
        /// Starts with an empty handler so CloseRegistrationWindow can call Invoke without a null
        /// check.
        /// </summary>
        public event EventHandler<RegistrationStatus> CloseRegistrationWindowHandler = (_, _) => { };

        #endregion

        #region Constructor

        public LicenseRegistrationViewModel(AppInformation appInformation, ICytaLin log, IMediator mediator, IRegistrationManager registration)
        {
            Guard.ThrowIfNull(log, nameof(log));
            Guard.ThrowIfNull(registration, nameof(registration));
            Guard.ThrowIfNull(appInformation, nameof(appInformation));

            _log = log;
            _registrationManager = registration;
            _appInformation = appInformation;
            _mediator = mediator;

            // Each token must match the exact string that senders pass to NotifyColleagues; nameof
            // yields the method name, so this token is "ShowPleaseWaitView". The mediator drops a
            // callback only when both target and method match, so every instance of this class
            // gets its own entries.
            _mediator.Register(nameof(ShowPleaseWaitView), ShowPleaseWaitView);
            _mediator.Register("ShowWaitingForActivation", ShowWaitingForActivationView);
            _mediator.Register(nameof(ShowOnlineRegistrationView), ShowOnlineRegistrationView);
            _mediator.Register(nameof(ShowSuccessView), ShowSuccessView);
            _mediator.Register("ShowFatalErrorView", ShowFatalError);
            _mediator.Register("ShowSoftErrorView", ShowSoftError);
            _mediator.Register("CloseOnlineRegistrationWindow", CloseRegistrationWindow);
            // nameof gives "CloseRegistration". Only the overload taking an object fits
            // Action<object>, so this notification both cancels and stops activation polling.
            _mediator.Register(nameof(CloseRegistration), CloseRegistration);

            // Sets the initial page; the real page is chosen only after a status check.
            ShowPleaseWaitView(null);
        }

        #endregion

        /// <summary>
        /// Registered shows the success page. WaitingForActivation first pushes the current user
        /// and starts activation polling through the mediator. Unregistered and every other value,
        /// such as Expired, fall back to the online registration form.
        /// </summary>
        public void SetViewBasedOnRegistrationStatus(RegistrationStatus status)
        {
            switch (status)
            {
                case RegistrationStatus.Registered:
                    ShowSuccessView(null);
                    break;
                case RegistrationStatus.WaitingForActivation:
                    _mediator.NotifyColleagues("RefreshUserInstance", _registrationManager.GetUser());
                    _mediator.NotifyColleagues("StartPollingForActivation");
                    ShowWaitingForActivationView(null);
                    break;
                case RegistrationStatus.Unregistered:
                    ShowOnlineRegistrationView(null);
                    break;
                default:
                    ShowOnlineRegistrationView(null);
                    break;
            }
        }

        public async Task<RegistrationStatus> Register(CultureInfo cultureInfo, bool skipChecks = false)
        {
            Guard.ThrowIfNull(cultureInfo, nameof(cultureInfo));

            bool isLicenseValid = await _registrationManager.IsLicenseValid(_appInformation);

            using (_cancellationTokenSource = new CancellationTokenSource())
            {
                // Without the lite registration feature, the online step is skipped and counted as
                // Registered, so the result then rests on the license check alone.
                RegistrationStatus currentRegistrationStatus = _appInformation.Features.LiteRegistration ? await _registrationManager.RegisterProgramOnline(_appInformation, cultureInfo, _cancellationTokenSource.Token) : RegistrationStatus.Registered;

                RegistrationStatus status;

                // A valid license plus Registered gives Registered, and a valid license plus
                // WaitingForActivation gives WaitingForActivation. Everything else gives
                // Unregistered; for example, an invalid license with an online Registered still
                // gives Unregistered.
                if (isLicenseValid && currentRegistrationStatus == RegistrationStatus.Registered)
                {
                    status = RegistrationStatus.Registered;
                }
                else if (isLicenseValid && currentRegistrationStatus == RegistrationStatus.WaitingForActivation)
                {
                    status = RegistrationStatus.WaitingForActivation;
                }
                else
                {
                    // No need to check for Free case, because this is only relevant for paid licenses
                    status = RegistrationStatus.Unregistered;
                }

                // Sends true when the online step did not end in Registered; the license form
                // reloads the stored user on this token whatever the value.
                _mediator.NotifyColleagues("RefreshRegistrationForm", currentRegistrationStatus != RegistrationStatus.Registered);

                SetViewBasedOnRegistrationStatus(status);
                return status;
            }
        }

        /// <summary>
        /// Same computation as Register, including the form refresh and the page switch, but
        /// without the null guard on cultureInfo.
        /// </summary>
        public async Task<RegistrationStatus> GetRegistrationStatus(CultureInfo cultureInfo)
        {
            bool isLicenseValid = await _registrationManager.IsLicenseValid(_appInformation);

            using (_cancellationTokenSource = new CancellationTokenSource())
            {
                RegistrationStatus isEmailRegistered = _appInformation.Features.LiteRegistration ? await _registrationManager.RegisterProgramOnline(_appInformation, cultureInfo, _cancellationTokenSource.Token) : RegistrationStatus.Registered;

                RegistrationStatus status;

                if (isLicenseValid && isEmailRegistered == RegistrationStatus.Registered)
                {
                    status = RegistrationStatus.Registered;
                }
                else if (isLicenseValid && isEmailRegistered == RegistrationStatus.WaitingForActivation)
                {
                    status = RegistrationStatus.WaitingForActivation;
                }
                else
                {
                    status = RegistrationStatus.Unregistered;
                }

                _mediator.NotifyColleagues("RefreshRegistrationForm", isEmailRegistered != RegistrationStatus.Registered);

                SetViewBasedOnRegistrationStatus(status);
                return status;
            }
        }

        /// <summary>
        /// Cancel on a source already disposed by its using block throws ObjectDisposedException,
        /// which is swallowed here. If no check was ever started, the field is null and nothing
        /// happens.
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

        /// <summary>
        /// Soft and fatal errors both lead to ErrorView; the argument is ignored.
        /// </summary>
        public void ShowSoftError(object obj)
        {
            SelectedView = RegistrationPage.ErrorView.ToString();
        }

        public void ShowFatalError(object obj)
        {
            SelectedView = RegistrationPage.ErrorView.ToString();
        }

        public void ShowSuccessView(object obj)
        {
            SelectedView = RegistrationPage.SuccessView.ToString();
        }

        public void ShowUnlockKeyView(object obj)
        {
            // Nothing to do here
        }

        public void ShowPleaseWaitView(object obj)
        {
            SelectedView = RegistrationPage.PleaseWaitView.ToString();
        }

        public void ShowOnlineRegistrationView(object obj)
        {
            SelectedView = RegistrationPage.OnlineRegistrationView.ToString();
        }

        public void ShowWaitingForActivationView(object obj)
        {
            SelectedView = RegistrationPage.WaitingForActivationView.ToString();
        }

        /// <summary>
        /// Always reports Registered, whatever argument came with the notification.
        /// </summary>
        private void CloseRegistrationWindow(object obj)
        {
            CloseRegistrationWindowHandler.Invoke(this, RegistrationStatus.Registered);
        }

        #region Dispose

        /// <summary>
        /// Disposing only cancels a pending online call through CloseRegistration.
        /// </summary>
        public void Dispose()
        {
            CloseRegistration();
        }

        #endregion
    }
}
