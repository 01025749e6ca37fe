/*
 * Backs the login page of the registration window. It holds the entered credentials, runs the
 * login through CynoRiaFacade and reports the outcome to the window through mediator tokens. A
 * successful login asks the window to close as registered; a failed one returns to the login page
 * with LoginResult holding the reason, and editing either credential clears that result. The
 * continue-free command asks for the online registration page with a skip flag, and the
 * forgot-password command calls CynoRiaFacade.OpenForgotPasswordWebsite.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using AlbeLix.Commands;
using AlbeLix.Models;
using AbLanguage.Interface;
using AbLanguage.Model;
using CytaLin.Commons.Interfaces;
using CynoRia;
using CynoRia.Enums;
using PrinoTia.Model.Interfaces;
using PrinoTia.Model.Providers.Interfaces;
using PrinoTia.Model.Registration.Enums;
using PrinoTia.ViewModel.Mediator.Interfaces;

namespace PrinoTia.ViewModel.ViewModels.Login.Pages
{
    public sealed class LoginOnlineRegistrationViewModel : OnlineRegistrationBaseViewModel
    {
        #region Variables

        private const string _titleKey = "PrinoTia.Login.Title";
        private bool _isLoginEnabled = true;
        /// <summary>
        /// Null means there is no outcome to show. It is set after each attempt and cleared on any
        /// credential change or by ClearForm.
        /// </summary>
        private LoginResult? _loginResult;
        private bool _isPasswordRevealed;
        private string _password;
        private string _username;

        public string ContactUrl { get; }

        public LoginResult? LoginResult
        {
            get => _loginResult;
            private set => SetProperty(ref _loginResult, value);
        }

        public bool IsLoginEnabled
        {
            get => _isLoginEnabled;
            private set => SetProperty(ref _isLoginEnabled, value);
        }

        public string Password
        {
            get => _password;
            set
            {
                // The comparison is ordinal, so any change, including a change of letter case,
                // clears the previous login outcome; setting the same value keeps it.
                if (!string.Equals(_password, value, StringComparison.Ordinal))
                {
                    // #4472 - Reset login result to fix issue of still showing error message after changing password
                    LoginResult = null;
                }

                SetProperty(ref _password, value);
            }
        }

        public string Username
        {
            get => _username;
            set
            {
                if (!string.Equals(_username, value, StringComparison.Ordinal))
                {
                    // #4472 - Reset login result to fix issue of still showing error message after changing username
                    LoginResult = null;
                }

                SetProperty(ref _username, value);
            }
        }

        public bool IsPasswordRevealed
        {
            get => _isPasswordRevealed;
            set => SetProperty(ref _isPasswordRevealed, value);
        }

        public bool RegistrationEnabled => _appInformation.Features.LiteRegistration;
        public bool LoginEnabled => _appInformation.Features.LoginEnabled;
        public int MaxWidth => _appInformation.Features.LiteRegistration ? int.MaxValue : 0;
        /// <summary>
        /// Computed from the current translation, so it raises no change on its own;
        /// OnRegistrationLanguageChanged announces it.
        /// </summary>
        public string Title => string.Format(_language.GetTranslation(_titleKey), _appInformation.Title);

        public ICommand ForgotPasswordCommand { get; }
        public ICommand LoginCommand { get; }
        public ICommand ContinueFreeCommand { get; }

        #endregion

        #region Constructor

        public LoginOnlineRegistrationViewModel(IRegistrationManager registrationManager, IEmailValidationProvider emailValidationProvider, IMediator mediator, ICytaLin log, string contactUrl, AppInformation appInformation, ILanguage language) : base(registrationManager, emailValidationProvider, mediator, log, appInformation, language)
        {
            ContactUrl = contactUrl;
            ForgotPasswordCommand = new RelayCommand(ForgotPassword);
            LoginCommand = new RelayCommand(async _ => await Login());
            // The true argument lets LoginRegistrationViewModel jump straight to the success page
            // when the user registered before.
            ContinueFreeCommand = new RelayCommand(_ => _mediator.NotifyColleagues("ShowOnlineRegistrationView", true));
        }

        #endregion

        /// <summary>
        /// Resets the login-specific state before the base class clears the shared form fields.
        /// </summary>
        public override void ClearForm()
        {
            LoginResult = null;
            IsPasswordRevealed = false;

            // Prevent validation error by resetting username to null and not to empty
            Username = null;
            // Prevent validation error by resetting password to null and not to empty
            Password = null;

            base.ClearForm();
        }

        /// <summary>
        /// Blank credentials set IncorrectCredentials locally without calling the login service.
        /// </summary>
        private async Task Login()
        {
            // #4493 - Sometimes the username and password are not directly saved inside the corresponding property 
            if (string.IsNullOrWhiteSpace(Username) || string.IsNullOrWhiteSpace(Password))
            {
                LoginResult = CynoRia.Enums.LoginResult.IncorrectCredentials;
                return;
            }

            // Disable → Prevent clicking the login button several times
            IsLoginEnabled = false;

            _mediator.NotifyColleagues("ShowPleaseWaitView");

            LoginResult = await CynoRiaFacade.StartLoginAsync(Username, Password);

            // Successful login
            if (LoginResult == CynoRia.Enums.LoginResult.Success)
            {
                // The handler in LoginRegistrationViewModel ignores this argument and always
                // reports Registered when it closes the window.
                _mediator.NotifyColleagues("CloseOnlineRegistrationWindow", RegistrationStatus.Registered);
            }
            // Not successful login
            else
            {
                // Replaces the wait page with the login page again, where LoginResult now holds
                // the failure.
                _mediator.NotifyColleagues("ReturnToLoginOnlineRegistrationView");
            }

            // In case of a not successful login → Offer to login again
            IsLoginEnabled = true;
        }

        private static void ForgotPassword(object obj)
        {
            CynoRiaFacade.OpenForgotPasswordWebsite();
        }

        /// <summary>
        /// Title depends on the language, so its change is raised explicitly after the base
        /// handling.
        /// </summary>
        protected override void OnRegistrationLanguageChanged(LanguageMeta meta)
        {
            base.OnRegistrationLanguageChanged(meta);

            InvokePropertyChanged(nameof(Title));
        }
    }
}
