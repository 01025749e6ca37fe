/*
 * Hosts the registration window and owns which page is shown through the SelectedView string,
 * switching it in response to mediator messages from the pages. Register and GetRegistrationStatus
 * both ask the registration manager to register online with a fresh cancellation source. Register
 * also maps the returned status to a page; for WaitingForActivation it sends the user and then the
 * start-polling message, in that order, before showing the waiting page. Closing or disposing
 * cancels the current online call, and the close message also stops activation polling. Completion
 * is reported outward through CloseRegistrationWindowHandler.
 */
using AlbeLix.Helpers;
using AlbeLix.Models;
using AlbeLix.ViewModels;
using CytaLin.Commons;
using CytaLin.Commons.Interfaces;
using PrinoTia.Model;
using PrinoTia.Model.Interfaces;
using PrinoTia.Model.Registration;
using PrinoTia.Model.Registration.Enums;
using PrinoTia.ViewModel.Mediator;
using PrinoTia.ViewModel.Mediator.Interfaces;
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace PrinoTia.ViewModel.ViewModels.Normal
{
    public class RegistrationViewModel : BaseViewModel, IDisposable, Interfaces.IRegistrationViewModel
    {
        private readonly ICytaLin _log;
        private readonly IRegistrationManager _registrationManager;
        private readonly AppInformation _appInformation;
        private readonly IMediator _mediator;
        /// <summary>
        /// Set by each Register or GetRegistrationStatus call and disposed when that call ends, so
        /// only the latest call can be cancelled.
        /// </summary>
        private System.Threading.CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Page key the view binds to; each Show method writes one fixed name.
        /// </summary>
        private string _selectedView;

        /// <summary>
        /// Makes Dispose run its cancellation at most once.
        /// </summary>
        private bool _disposedValue;

        public string SelectedView
        {
            get { return _selectedView; }
            set { SetProperty(ref _selectedView, value); }
        }

        /// <summary>
        /// Starts with an empty handler, so raising the event needs no null check.
        /// </summary>
        public event EventHandler<PrinoTia.Model.Registration.Enums.RegistrationStatus> CloseRegistrationWindowHandler = (a,b) => { };

        public RegistrationViewModel(AppInformation appInformation,
            ICytaLin log,
            IMediator mediator,
            IRegistrationManager registration)
        {
            Guard.ThrowIfNull(appInformation);
            Guard.ThrowIfNull(log);
            Guard.ThrowIfNull(mediator);
            Guard.ThrowIfNull(registration);

            _log = log;
            _registrationManager = registration;
            _appInformation = appInformation;
            _mediator = mediator;
            _mediator.Register("ShowPleaseWaitView", ShowPleaseWaitView);
            _mediator.Register("ShowWaitingForActivation", ShowWaitingForActivationView);
            _mediator.Register("ShowOnlineRegistrationView", ShowOnlineRegistrationView);
            _mediator.Register("ShowSuccessView", ShowSuccessView);
            _mediator.Register("ShowUnlockKeyView", ShowUnlockKeyView);
            _mediator.Register("ShowFatalErrorView", ShowFatalError);
            _mediator.Register("ShowSoftErrorView", ShowSoftError);
            _mediator.Register("CloseOnlineRegistrationWindow", CloseRegistrationWindow);
            _mediator.Register("CloseRegistration", CloseRegistration);

            // All handlers are registered before this call, and the window starts on the
            // please-wait page until Register or a message picks another.
            ShowPleaseWaitView(null);
        }

        /// <summary>
        /// Only cancels; disposal is left to the using blocks in Register and
        /// GetRegistrationStatus. Cancel on a source that is already disposed throws
        /// ObjectDisposedException, which is swallowed.
        /// </summary>
        public virtual void CloseRegistration()
        {
            try
            {
                _cancellationTokenSource?.Cancel();
            }
            catch (ObjectDisposedException)
            {
                // ignored, cancellationTokenSource is already disposed
            }
        }

        /// <summary>
        /// Cancels the online call first, then tells the activation page to stop polling.
        /// </summary>
        private void CloseRegistration(object obj)
        {
            CloseRegistration();

            _mediator.NotifyColleagues("StopPollingForActivation");
        }

        private void CloseRegistrationWindow(object obj)
        {
            // Always reports Registered, whatever the message payload.
            CloseRegistrationWindowHandler(this, Model.Registration.Enums.RegistrationStatus.Registered);
        }

        public virtual async Task<PrinoTia.Model.Registration.Enums.RegistrationStatus> Register(CultureInfo cultureInfo, bool skipChecks = false)
        {
            // A null culture throws before any online call or page change.
            Guard.ThrowIfNull(cultureInfo);

            using (_cancellationTokenSource = new System.Threading.CancellationTokenSource())
            {
                // The page is chosen only after the awaited call returns. If the call throws, the
                // page is left as it is and the exception propagates to the caller.
                var status = await _registrationManager.RegisterProgramOnline(_appInformation, cultureInfo, _cancellationTokenSource.Token, null);

                SetViewBasedOnRegistrationStatus(status);

                return status;
            }
        }

        /// <summary>
        /// Unregistered and any unlisted status both show the online registration page.
        /// </summary>
        public void SetViewBasedOnRegistrationStatus(PrinoTia.Model.Registration.Enums.RegistrationStatus status)
        {
            switch (status)
            {
                case Model.Registration.Enums.RegistrationStatus.Registered:
                    // Registration complete, show success view
                    ShowSuccessView(null);
                    break;
                case Model.Registration.Enums.RegistrationStatus.WaitingForActivation:
                    // Registration state is incomplete, waiting for user verification
                    _mediator.NotifyColleagues("RefreshUserInstance", _registrationManager.GetUser());
                    _mediator.NotifyColleagues("StartPollingForActivation");
                    ShowWaitingForActivationView(null);
                    break;
                case Model.Registration.Enums.RegistrationStatus.Unregistered:
                    ShowOnlineRegistrationView(null);
                    break;
                default:
                    ShowOnlineRegistrationView(null);
                    break;
            }
        }

        /// <summary>
        /// Makes the same online call as Register but leaves SelectedView untouched, so the status
        /// can be checked without changing the page.
        /// </summary>
        public virtual async Task<Model.Registration.Enums.RegistrationStatus> GetRegistrationStatus(CultureInfo cultureInfo)
        {
            using (_cancellationTokenSource = new System.Threading.CancellationTokenSource())
            {
                return await _registrationManager.RegisterProgramOnline(_appInformation, cultureInfo, _cancellationTokenSource.Token, null);
            }
        }

        public void ShowSoftError(object obj)
        {
            // Soft and fatal errors show the same page. ErrorViewModel's own handlers for these
            // messages set the error code.
            SelectedView = "ErrorView";
        }

        public void ShowFatalError(object obj)
        {
            SelectedView = "ErrorView";
        }

        public void ShowSuccessView(object obj)
        {
            SelectedView = "SuccessView";
        }

        public void ShowUnlockKeyView(object obj)
        {
            SelectedView = "UnlockKeyView";
        }
        
        public void ShowPleaseWaitView(object obj)
        {
            SelectedView = "PleaseWaitView";
        }
        public void ShowOnlineRegistrationView(object obj)
        {
            SelectedView = "OnlineRegistrationView";
        }

        public void ShowWaitingForActivationView(object obj)
        {
            SelectedView = "WaitingForActivationView";
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only an explicit Dispose cancels; with disposing false, the flag is merely set.
            if (!_disposedValue)
            {
                if (disposing)
                {
                    CloseRegistration();
                }

                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
