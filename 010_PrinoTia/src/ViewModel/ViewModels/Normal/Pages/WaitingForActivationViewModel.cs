/*
 * Backs the page shown while the program waits for the user to confirm the activation email. On
 * "StartPollingForActivation" it asks the remote service every 3 seconds whether the stored user's
 * email is in the newsletter. This continues until the status leaves NotInNewsletter or polling is
 * cancelled, after which it routes to the success, soft error or online registration page.
 * "RefreshUserInstance" supplies the user that polling and resending read, so it must arrive
 * before polling starts. Resend sends a new activation link and locks the button for a time that
 * grows with each click, shown as a countdown.
 */
using AlbeLix.Commands;
using AlbeLix.Models;
using AbLanguage.Interface;
using CytaLin.Commons;
using CytaLin.Commons.Interfaces;
using PrinoTia.Model.Interfaces;
using PrinoTia.Model.Models;
using PrinoTia.Model.Registration;
using PrinoTia.Model.Registration.Remote.Enums;
using PrinoTia.Model.Registration.Remote.Interfaces;
using PrinoTia.Model.Registration.Remote.Models;
using PrinoTia.ViewModel.Enums;
using PrinoTia.ViewModel.Interfaces.Pages;
using PrinoTia.ViewModel.Mediator;
using PrinoTia.ViewModel.Mediator.Interfaces;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using static System.Windows.Threading.DispatcherTimer;
using Timer = System.Timers.Timer;

namespace PrinoTia.ViewModel.ViewModels.Normal.Pages
{
    public sealed class WaitingForActivationViewModel : RegistrationLanguageViewModelBase, IWaitingForActivationViewModel
    {
        /// <summary>
        /// Milliseconds to wait between two polls.
        /// </summary>
        private const int POLLING_INTERVALL = 3000;
        /// <summary>
        /// Seconds of resend lockout per click. The n-th click locks the button for n * 5 seconds:
        /// 5, then 10, then 15.
        /// </summary>
        private const int RESEND_TARPIT_MULTIPLICANT = 5;

        private readonly ICytaLin _log;
        private readonly IMediator _mediator;
        private readonly IRegistrationManager _registrationManager;
        private readonly IRemoteRegistrationService _remoteRegistrationService;
        /// <summary>
        /// One-shot timer that re-enables resending; Resend sets its interval before each start.
        /// </summary>
        private readonly Timer _timer;
        private readonly AppInformation _appInformation;

        /// <summary>
        /// Replaced by each StartPolling run and disposed when that run ends. StopPolling and
        /// Resend read it, hence the null and disposed handling.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private User _user;
        /// <summary>
        /// Only written to the log when polling is cancelled; Change sets it to ChangeEmailAddress.
        /// </summary>
        private ActivationCancelledReason _activationCancelledReason;
        private bool _canResend;
        private int _countDownTimer;

        /// <summary>
        /// Never reset, so the lockout keeps growing for the lifetime of this instance.
        /// </summary>
        private int _resendClickCounter = 0;

        public bool CanResend { get => _canResend; private set => SetProperty(ref _canResend, value); }
        public int CountDownTimer { get => _countDownTimer; private set => SetProperty(ref _countDownTimer, value); }

        public string UserEmail { get => _user?.Email ?? string.Empty; }
        public string ContactUrl { get; }


        public ICommand ChangeCommand { get; set; }
        public ICommand ResendCommand { get; set; }
        public ICommand OpenUrlCommand { get; set; }
        /// <summary>
        /// Handle to the running poll so code inside the assembly can await or inspect it.
        /// </summary>
        internal Task PollingTask { get; private set; }

        public WaitingForActivationViewModel(ICytaLin log,
            IMediator mediator,
            IRegistrationManager registrationManager,
            IRemoteRegistrationService remoteRegistrationService,
            string contactUrl,
            AppInformation appInformation,
            ILanguage language) : base(language)
        {
            _log = log;
            _mediator = mediator;
            _registrationManager = registrationManager;
            _remoteRegistrationService = remoteRegistrationService;
            ContactUrl = contactUrl;
            _appInformation = appInformation;

            _activationCancelledReason = ActivationCancelledReason.None;

            _mediator.Register("RefreshUserInstance", RefreshUserInstance);
            _mediator.Register("StartPollingForActivation", StartPollingHandler);
            _mediator.Register("StopPollingForActivation", StopPollingHandler);

            CanResend = true;
            // The initial 10 seconds is overwritten by Resend before the timer is ever started;
            // with AutoReset false it fires once per start.
            _timer = new Timer(10000) { AutoReset = false };
            _timer.Elapsed += ReactivateResendButton;

            ChangeCommand = new RelayCommand(Change);
            ResendCommand = new RelayCommand(Resend);
            OpenUrlCommand = new OpenUrlCommand();

        }

        private void RefreshUserInstance(object obj)
        {
            // A payload that is not a User leaves _user null, and UserEmail then yields an empty
            // string when read.
            _user = obj as User;
            if (_user != null)
            {
                InvokePropertyChanged(nameof(UserEmail));
            }
        }

        private void StopPollingHandler(object obj)
        {
            // Shares StopPolling with Change, but leaves the cancel reason untouched.
            StopPolling(null);
        }

        private void StartPollingHandler(object obj)
        {
            // The task is kept, and a fault-only continuation logs any exception that escapes
            // StartPolling.
            PollingTask = StartPolling();
            PollingTask.ContinueWith((result) =>
            {
                _log?.Error(result.Exception);
            }, TaskContinuationOptions.OnlyOnFaulted);
        }


        private void StopPolling(object obj)
        {
            try
            {
                // Cancelling ends the poll loop: the pending delay is cut short and the loop
                // condition sees the request. Cancel on a source already disposed by a finished
                // run throws ObjectDisposedException, which is swallowed below.
                _cancellationTokenSource?.Cancel();
                _timer.Stop();
            }
            catch (ObjectDisposedException)
            {
                // ignored, cancellationTokenSource is already disposed
            }
        }


        private async Task StartPolling()
        {
            // The using disposes the source when this run ends while the field still refers to it.
            // A second start replaces the field, so only the newest run can then be cancelled.
            using (_cancellationTokenSource = new System.Threading.CancellationTokenSource())
            {
                var cancellationToken = _cancellationTokenSource.Token;
                IsUserInNewsletterResponse newsletterResponse;
                do
                {
                    try
                    {
                        // _user must already be set. A null user throws here, and the catch below
                        // turns that into the soft error page.
                        newsletterResponse = await _remoteRegistrationService.IsUserInNewsletter(_user.Email, _appInformation, _cultureInfo, cancellationToken);

                        if (newsletterResponse.UserInNewsletterStatus == UserInNewsletterStatus.NotInNewsletter)
                        {
                            try
                            {
                                // The delay is taken only while the status is still
                                // NotInNewsletter. Its cancellation is caught here so the loop
                                // condition, not the outer catch, handles it.
                                await Task.Delay(POLLING_INTERVALL, cancellationToken);
                            }
                            catch (TaskCanceledException taskEx)
                            {
                                _log.Info("Task got cancelled by user.", taskEx);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any other exception from the service call, a cancellation surfacing from
                        // it included, is logged and shows the soft error page without a response,
                        // ending polling.
                        _log.Error("Error while checking RegistrationStatus", ex);
                        _mediator.NotifyColleagues("ShowSoftErrorView");
                        return;
                    }
                }
                // Example: the responses NotInNewsletter, NotInNewsletter, Ok give two 3-second
                // waits and then leave the loop with Ok.
                while (
                    newsletterResponse.UserInNewsletterStatus == UserInNewsletterStatus.NotInNewsletter
                    && !cancellationToken.IsCancellationRequested);

                // Cancellation wins over the last status. Even when the final response was Ok, a
                // cancelled run returns to online registration.
                if (_cancellationTokenSource.IsCancellationRequested)
                {
                    _log?.Info($"Polling got cancelled by user. Reason: {_activationCancelledReason}");
                    _mediator.NotifyColleagues("ShowOnlineRegistrationView");
                }
                else
                {
                    // Error statuses pass the response along so the error page can show its code.
                    // Statuses not listed send nothing and leave the current page shown.
                    switch (newsletterResponse.UserInNewsletterStatus)
                    {
                        case UserInNewsletterStatus.GWN_ERROR:
                        case UserInNewsletterStatus.WEBSEITE_NICHT_ERREICHBAR:
                        case UserInNewsletterStatus.SV_NICHT_ERREICHBAR:
                        case UserInNewsletterStatus.SV_ERROR:
                        case UserInNewsletterStatus.CLIENT_ERROR:
                        case UserInNewsletterStatus.FIREWALL_ERROR:
                            _mediator.NotifyColleagues("ShowSoftErrorView", newsletterResponse);
                            break;
                        case UserInNewsletterStatus.Ok:
                            _mediator.NotifyColleagues("ShowSuccessView");
                            break;
                    }
                }
            }
        }

        public void Change(object obj)
        {
            // The reason is set before stopping so the cancelled poll can log it. The poll then
            // sends ShowOnlineRegistrationView so another address can be entered.
            _activationCancelledReason = ActivationCancelledReason.ChangeEmailAddress;
            StopPolling(null);
        }

        public void Resend(object obj)
        {
            _resendClickCounter++;

            CanResend = false;
            // Uses the polling token when a source exists and CancellationToken.None otherwise.
            _registrationManager.SendActivationLink(_user, _appInformation, this._cultureInfo, _cancellationTokenSource?.Token ?? CancellationToken.None);

            // For the third click the interval is 3 * 5 * 1000 = 15000 ms before
            // ReactivateResendButton runs.
            _timer.Interval = _resendClickCounter * RESEND_TARPIT_MULTIPLICANT * 1000;
            _timer.Start();

            // Create a messagebox with countdown timer to display the remaining time for the sourcing of emails
            DispatcherTimer cdTimer = null;
            // The countdown uses the same number of seconds as the lockout so both run out
            // together, for example 15 on the third click.
            TimeSpan cdTime = TimeSpan.FromSeconds(_resendClickCounter * RESEND_TARPIT_MULTIPLICANT);
            CountDownTimer = (int)cdTime.TotalSeconds;
            // Ticks once a second on the application's dispatcher, or on the current thread's
            // dispatcher when there is no application, so CountDownTimer changes on that thread.
            cdTimer = new DispatcherTimer(new TimeSpan(0, 0, 1), DispatcherPriority.Normal, delegate
            {
                cdTime = cdTime.Add(TimeSpan.FromSeconds(-1));
                CountDownTimer = (int)cdTime.TotalSeconds;

                // The timer stops itself at zero. cdTimer is assigned before Start, so the
                // delegate never sees it null.
                if (cdTime == TimeSpan.Zero || CountDownTimer == 0) cdTimer.Stop();
            }, Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher);
            cdTimer.Start();
        }

        /// <summary>
        /// System.Timers.Timer without a SynchronizingObject raises Elapsed on a thread pool
        /// thread, so these property changes are raised from there.
        /// </summary>
        private void ReactivateResendButton(object sender, ElapsedEventArgs e)
        {
            CanResend = true;
            CountDownTimer = 0;
        }

    }
}
