/*
 * Combines the local store with the remote registration and licence services. Registration state,
 * the stored user and licences live in LocalRegistrationService, and the remote services are asked
 * only when the local state doesn't settle the question. An online registration needs a stored or
 * given e-mail whose address the service confirms, usually after SendActivationLink has put the
 * program into WaitingForActivation. Licence checks refresh the stored expiry on success and fall
 * back to it when the server can't answer. ApplicationType is separate state that raises
 * ApplicationTypeChanged.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using AlbeLix.Helpers;
using AlbeLix.Models;
using AlbeLix.Models.Enums;
using CytaLin.Commons.Interfaces;
using PrinoTia.Model.Interfaces;
using PrinoTia.Model.Models;
using PrinoTia.Model.Providers;
using PrinoTia.Model.Providers.Interfaces;
using PrinoTia.Model.Registration.Enums;
using PrinoTia.Model.Registration.Local;
using PrinoTia.Model.Registration.Local.Models;
using PrinoTia.Model.Registration.Remote;
using PrinoTia.Model.Registration.Remote.Enums;
using PrinoTia.Model.Registration.Remote.Models;

namespace PrinoTia.Model.Registration
{
    /// <summary>
    /// A program stays registered once it was confirmed online or unlocked; until then the stored
    /// user's address is checked with the registration service at every start. Licences are
    /// checked online; without an answer the stored expiry decides.
    /// </summary>
    public class RegistrationManager : IRegistrationManager
    {
        private readonly RemoteLicenseService _remoteLicenseService;
        private readonly RemoteRegistrationService _remoteRegistrationService;
        private readonly LocalRegistrationService _localRegistrationService;
        private readonly IEmailValidationProvider _emailValidationProvider;
        private readonly TrialCalculationProvider _trialCalculationProvider;
        private readonly ICytaLin _log;

        public ApplicationType ApplicationType { get; private set; }

        public event EventHandler<ApplicationType> ApplicationTypeChanged;

        public RegistrationManager(RemoteLicenseService remoteLicenseService, RemoteRegistrationService remoteRegistrationService, LocalRegistrationService localRegistrationService, IEmailValidationProvider emailValidationProvider, TrialCalculationProvider trialCalculationProvider, ICytaLin log)
        {
            _remoteLicenseService = Guard.ThrowIfNull(remoteLicenseService);
            _remoteRegistrationService = Guard.ThrowIfNull(remoteRegistrationService);
            _localRegistrationService = Guard.ThrowIfNull(localRegistrationService);
            _emailValidationProvider = Guard.ThrowIfNull(emailValidationProvider);
            _trialCalculationProvider = Guard.ThrowIfNull(trialCalculationProvider);
            _log = log;
        }

        public void SetApplicationType(ApplicationType applicationType)
        {
            // Setting the same value again raises no event.
            if (ApplicationType == applicationType)
                return;

            ApplicationType = applicationType;
            ApplicationTypeChanged?.Invoke(this, applicationType);
        }

        public int GetDaysUntilTrialExpires(AppInformation appInformation, int days)
            => _trialCalculationProvider.GetDaysLeft(_localRegistrationService.GetProgramRegistration(appInformation).FirstStart, days);

        public int GetDaysUntilLicenseExpires(AppInformation appInformation)
        {
            var license = _localRegistrationService.GetLicense(appInformation);
            if (license == null)
                return 0;

            // Example: an expiry 1.2 days ahead gives 2, and one already past gives 0. A licence
            // without an expiry date never runs out.
            return license.ExpireDate.HasValue ? _trialCalculationProvider.GetDaysUntil(license.ExpireDate.Value) : int.MaxValue;
        }

        public User GetUser() => _localRegistrationService.GetLocalUser();

        public async Task<RegistrationStatus> RegisterProgramOnline(AppInformation appInformation, CultureInfo cultureInfo, CancellationToken cancellationToken, User user = null)
        {
            var registration = _localRegistrationService.GetProgramRegistration(appInformation);
            // A registered program returns at once, without touching the user or the network.
            if (registration.Status == RegistrationStatus.Registered)
                return RegistrationStatus.Registered;

            // The given user is stored before the check, so it stays stored even when the address
            // turns out to be unconfirmed or the call fails.
            if (user != null)
                _localRegistrationService.SetLocalUser(user);

            // Without a given user the stored one is used; with no address no request is made.
            var email = (user ?? GetUser())?.Email;
            if (string.IsNullOrWhiteSpace(email))
                return RegistrationStatus.Unregistered;

            // Exceptions and cancellation from the remote call are not caught here and reach the
            // caller.
            var response = await _remoteRegistrationService.IsUserInNewsletter(email, appInformation, cultureInfo, cancellationToken);
            if (response.UserInNewsletterStatus == UserInNewsletterStatus.Ok)
            {
                // Only a confirmed address marks the program registered, which ends all later
                // online checks.
                _localRegistrationService.SetRegistrationStatus(appInformation, RegistrationStatus.Registered);
                return RegistrationStatus.Registered;
            }

            _log?.Info($"Address not confirmed ({response.UserInNewsletterStatus})");
            // Uses the status read at the start, so a program waiting for activation keeps that
            // state while the address is unconfirmed. Every other state reports Unregistered.
            return registration.Status == RegistrationStatus.WaitingForActivation ? RegistrationStatus.WaitingForActivation : RegistrationStatus.Unregistered;
        }

        /// <summary>
        /// Marks the program registered without the server; the unlock key, if any, is kept with it.
        /// </summary>
        public void RegisterProgramOffline(AppInformation appInformation, string unlockKey = null)
            => _localRegistrationService.SetRegistrationStatus(appInformation, RegistrationStatus.Registered, unlockKey);

        public bool GotRegisteredAlready(AppInformation appInformation)
            => _localRegistrationService.GetProgramRegistration(appInformation).Status == RegistrationStatus.Registered;

        public async Task<SendActivationLinkResponse> SendActivationLink(User user, AppInformation appInformation, CultureInfo cultureInfo, CancellationToken cancellationToken)
        {
            // Checks the syntax only, with no MX lookup. A null user or e-mail also fails here and
            // returns the local error reply without a request.
            if (!await _emailValidationProvider.IsEmailValid(user?.Email, false))
                return new SendActivationLinkResponse(ActivationLinkStatus.InvalidInformation, ActivationLinkErrorCode.Error, "Invalid e-mail address.", string.Empty, string.Empty, string.Empty);

            var response = await _remoteRegistrationService.SendActivationLink(user, appInformation, cultureInfo, cancellationToken);
            // The user and the waiting state are stored only when the server created a link; any
            // other reply leaves the local data unchanged.
            if (response.ActivationLinkStatus == ActivationLinkStatus.Created)
            {
                _localRegistrationService.SetLocalUser(user);
                _localRegistrationService.SetRegistrationStatus(appInformation, RegistrationStatus.WaitingForActivation);
            }

            return response;
        }

        public async Task<bool> IsLicenseValid(AppInformation appInformation)
        {
            var license = _localRegistrationService.GetLicense(appInformation);
            // Without a stored licence the answer is false and no request is made.
            if (license == null)
                return false;

            var response = await _remoteLicenseService.ValidateLicense(license.LicenseKey, appInformation);
            switch (response.LicenseStatus)
            {
                case LicenseStatus.Activated:
                    // A confirmed licence first gets its expiry refreshed from the reply, so the
                    // check below reads the new date.
                    StoreLicense(license.LicenseKey, appInformation, response);
                    return GetDaysUntilLicenseExpires(appInformation) > 0;
                // When the server can't decide, the stored expiry decides, so a licence keeps
                // working offline until that date.
                case LicenseStatus.ServerError:
                case LicenseStatus.Unknown:
                    _log?.Warn($"Licence could not be checked online: {response.Message}");
                    return GetDaysUntilLicenseExpires(appInformation) > 0;
                // Rejections return false but leave the stored licence as it is.
                default:
                    return false;
            }
        }

        public async Task<LicenseResponse> ActivateLicense(string key, AppInformation appInformation)
        {
            var response = await _remoteLicenseService.ActivateLicense(key, appInformation);
            // Only an activated key is stored; the reply is returned either way.
            if (response.LicenseStatus == LicenseStatus.Activated)
                StoreLicense(key, appInformation, response);

            return response;
        }

        /// <summary>
        /// A reply without validity data carries no runtime: the licence then never expires.
        /// </summary>
        private void StoreLicense(string key, AppInformation appInformation, LicenseResponse response)
        {
            // Example: a remaining runtime of 30 days stores now plus 30 days. TimeSpan.MinValue
            // stores no date, which GetDaysUntilLicenseExpires turns into int.MaxValue.
            DateTime? expireDate = response.RemainingRunTime == TimeSpan.MinValue ? null : DateTimeProvider.UtcNow + response.RemainingRunTime;
            _localRegistrationService.SetLicense(new ProgramLicense { AppId = appInformation.AppId, LicenseKey = key, ExpireDate = expireDate });
        }
    }
}
