/*
 * Backs the license-key page of the registration window. It validates the entered key, enables the
 * registration command once the required fields are filled, and on submit activates the key and,
 * when lite registration is on, registers the user online. It reaches the surrounding window only
 * through mediator tokens, switching to the please-wait, success, online registration or error
 * pages. The form is refilled from the registration manager whenever a "RefreshRegistrationForm"
 * notification arrives. Refusals the user can correct stay on the form with a translated message,
 * while token, server and unknown failures go to FatalError.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using AlbeLix.Helpers;
using AlbeLix.Models;
using AbLanguage.Interface;
using CytaLin.Commons.Interfaces;
using PrinoTia.Model.Interfaces;
using PrinoTia.Model.Providers.Interfaces;
using PrinoTia.Model.Registration.Enums;
using PrinoTia.Model.Registration.Remote.Enums;
using PrinoTia.Model.Registration.Remote.Models;
using PrinoTia.ViewModel.Mediator.Interfaces;

namespace PrinoTia.ViewModel.ViewModels.License.Pages
{
    public sealed class LicenseOnlineRegistrationViewModel : OnlineRegistrationBaseViewModel
    {
        #region Variables

        /// <summary>
        /// Translation key for this page's introduction, supplied to the base class through the
        /// override.
        /// </summary>
        protected override string _introductionTranslationKey => "PrinoTia.LicenseIntroduction";
        private bool _showErrorMessage = false;

        private string _errorMessage;
        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                SetProperty(ref _errorMessage, value);
            }
        }

        private string _license;
        /// <summary>
        /// The setter's order matters. Whitespace is stripped first so the validated and stored
        /// values match, validation records errors before the value is stored, and EvaluateStatus
        /// runs last so it sees the new key and its errors.
        /// </summary>
        public string License
        {
            get
            {
                return _license;
            }
            set
            {
                value = StringHelper.RemoveWhiteSpaces(value);
                ValidateLicense(value);
                SetProperty(ref _license, value);
                EvaluateStatus();
            }
        }

        public bool ShowErrorMessage
        {
            get
            {
                return _showErrorMessage;
            }
            set
            {
                SetProperty(ref _showErrorMessage, value);
            }
        }

        /// <summary>
        /// Follows the lite registration feature, which also decides whether EvaluateStatus
        /// requires an email.
        /// </summary>
        public bool RegistrationEnabled => _appInformation.Features.LiteRegistration;

        #endregion

        #region Constructor

        public LicenseOnlineRegistrationViewModel(IRegistrationManager registrationManager, IEmailValidationProvider emailValidationProvider, IMediator mediator, ICytaLin log, AppInformation appInformation, ILanguage language) : base(registrationManager, emailValidationProvider, mediator, log, appInformation, language)
        {
            // Subscribes so that a status check in the registration window refills this form.
            _mediator.Register("RefreshRegistrationForm", RefreshRegistrationForm);
        }

        #endregion

        /// <summary>
        /// The argument, a bool from the status check, is ignored. The user is reloaded from the
        /// registration manager, the fields are copied only when a user exists, and the command
        /// state is re-evaluated in every case.
        /// </summary>
        private void RefreshRegistrationForm(object obj)
        {
            _user = _registrationManager.GetUser();
            if (_user != null)
            {
                FirstName = _user.FirstName;
                LastName = _user.LastName;
                Email = _user.Email;
            }

            EvaluateStatus();
        }

        /// <summary>
        /// With lite registration on, an email, a key, no validation errors and accepted terms are
        /// all needed; with it off, the email is not. For example, key "AB12" with no errors,
        /// accepted terms and an empty email enables the command only when lite registration is
        /// off.
        /// </summary>
        protected override void EvaluateStatus()
        {
            if (_appInformation.Features.LiteRegistration)
            {
                IsRequestRegistrationCommandEnabled = !string.IsNullOrWhiteSpace(Email) && !string.IsNullOrWhiteSpace(License) && !HasErrors && TermsAccepted;
            }
            else
            {
                IsRequestRegistrationCommandEnabled = !string.IsNullOrWhiteSpace(License) && !HasErrors && TermsAccepted;
            }
        }

        protected override async Task StartRegistration()
        {
            // Switches the window to the wait page, then makes sure a user object exists before
            // activation and online registration use it.
            _mediator.NotifyColleagues("ShowPleaseWaitView");
            _user = CreateUserIfNecessary(_user);

            LicenseResponse licenseResponse = await HandleLicenseActivation();

            switch (licenseResponse.LicenseStatus)
            {
                case LicenseStatus.Activated:
                    _log?.Info("License successfully activated");

                    if (_appInformation.Features.LiteRegistration)
                    {
                        // The same token goes to the online registration and to the
                        // activation-link request, so one cancellation covers both.
                        using (_cancellationTokenSource = new CancellationTokenSource())
                        {
                            // Register user
                            RegistrationStatus status = await _registrationManager.RegisterProgramOnline(_appInformation, _cultureInfo, _cancellationTokenSource.Token, _user);
                            if (status == RegistrationStatus.Registered)
                            {
                                _mediator.NotifyColleagues("ShowSuccessView");
                                // This break leaves the switch from inside the using block,
                                // disposing the source on the way out.
                                break;
                            }
                            else
                            {
                                // Any result other than Registered, such as WaitingForActivation,
                                // leads to sending the activation link instead of showing the
                                // success page.
                                await SendActivationLinkAndHandleResponseAsync(_cancellationTokenSource.Token);
                            }
                        }
                    }
                    else
                    {
                        _mediator.NotifyColleagues("ShowSuccessView");
                    }
                    break;
                // The three refusal cases below set a translated message and return to the form,
                // where the key can be changed and submitted again.
                case LicenseStatus.NotAcceptable:
                    ShowErrorMessage = true;
                    ErrorMessage = _language.GetTranslation("PrinoTia", "PrinoTia.LicenseInvalid.General");
                    _log?.Warn("License could not be activated (#1)");
                    _mediator.NotifyColleagues("ShowOnlineRegistrationView");
                    break;
                case LicenseStatus.CampaignInactiveOrTooManyActivations:
                    ShowErrorMessage = true;
                    ErrorMessage = _language.GetTranslation("PrinoTia", "PrinoTia.LicenseInvalid.CampaignInactiveOrTooManyActivations");
                    _log?.Warn("License could not be activated (#2)");
                    _mediator.NotifyColleagues("ShowOnlineRegistrationView");
                    break;
                case LicenseStatus.CampaignOrLicenseExpired:
                    ShowErrorMessage = true;
                    ErrorMessage = _language.GetTranslation("PrinoTia", "PrinoTia.LicenseInvalid.CampaignOrLicenseExpired");
                    _log?.Warn("License could not be activated (#3)");
                    _mediator.NotifyColleagues("ShowOnlineRegistrationView");
                    break;
                // Token, server and unknown failures hand the response to FatalError. Only the
                // unknown case logs the server's message, and an unlisted status passes null
                // instead.
                case LicenseStatus.InvalidAccessToken:
                    _log?.Warn("License could not be activated (#4)");
                    FatalError(licenseResponse);
                    break;
                case LicenseStatus.ServerError:
                    _log?.Warn("License could not be activated (#5)");
                    FatalError(licenseResponse);
                    break;
                case LicenseStatus.Unknown:
                    _log?.Warn("License could not be activated (#6) " + licenseResponse.Message);
                    FatalError(licenseResponse);
                    break;
                default:
                    _log?.Warn("License could not be activated (#7)");
                    FatalError(null);
                    break;
            }
        }

        /// <summary>
        /// When the license is already valid, the server is skipped and a synthesized Activated
        /// response with an empty message is returned; otherwise the current License text is sent
        /// for activation.
        /// </summary>
        private async Task<LicenseResponse> HandleLicenseActivation()
        {
            bool licenseAlreadyActivated = await _registrationManager.IsLicenseValid(_appInformation);
            if (licenseAlreadyActivated)
            {
                return new LicenseResponse(LicenseStatus.Activated, string.Empty, null);
            }

            // Validate on server if we have a valid license
            return await _registrationManager.ActivateLicense(License, _appInformation);
        }

        #region Validation

        /// <summary>
        /// propertyName comes from CallerMemberName, so from the License setter it is "License";
        /// the exception fires only when a caller passes null or empty explicitly. Any earlier
        /// error for the property is removed first, and a blank key adds one translated error.
        /// ErrorsChanged is raised in both outcomes, so a cleared error disappears as well.
        /// </summary>
        private bool ValidateLicense(string value, [CallerMemberName] string propertyName = null)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentNullException();
            }

            if (PropErrors.ContainsKey(propertyName))
            {
                PropErrors.Remove(propertyName);
            }

            bool isLicenseSet = !string.IsNullOrWhiteSpace(value);
            if (!isLicenseSet)
            {

                PropErrors.Add(propertyName, new()
                {
                    _language.GetTranslation("PrinoTia", "PrinoTia.ErrorLicense")
                });
                InvokeErrorsChanged(propertyName);
                return false;
            }
            InvokeErrorsChanged(propertyName);
            return true;
        }

        #endregion
    }
}
