/*
 * Drives a login form. User name and password are bound properties, and the login command is
 * enabled only when both are non-blank. A login attempt calls the CynoRia manager, stores its
 * LoginResult and clears IsLoginEnabled while running. The forgot-password command opens the
 * manager's website.
 */
using AlbeLix.Commands;
using AlbeLix.ViewModels;
using CytaLin.Commons.Interfaces;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using CynoRia.Enums;
using CynoRia.Interfaces;

namespace MinoDor.ViewModel.ViewModels {
    public class LoginViewModel : BaseViewModel {
        private readonly ICytaLin _log;
        private readonly ICynoRiaManager _cynoRiaManager;

        private string _userName;
        private string _password;
        private bool _isLoginEnabled = true;
        /// <summary>
        /// Null until the first login attempt finishes.
        /// </summary>
        private LoginResult? _loginResult = null;

        public string UserName {
            get => _userName;
            set => SetProperty(ref _userName, value);
        }

        public string Password {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        public LoginResult? LoginResult {
            get => _loginResult;
            private set => SetProperty(ref _loginResult, value);
        }

        public bool IsLoginEnabled {
            get => _isLoginEnabled;
            private set => SetProperty(ref _isLoginEnabled, value);
        }

        public ICommand LoginCommand { get; }
        public ICommand ForgotPasswordCommand { get; }

        public LoginViewModel(ICytaLin log, ICynoRiaManager loginManager) {
            _log = log;
            _cynoRiaManager = loginManager;
            // The async lambda is not awaited by the command; Login catches its own exceptions, so
            // none escape.
            LoginCommand = new RelayCommand(async _ => await Login(), CanLogin);
            ForgotPasswordCommand = new RelayCommand(ForgotPassword);
        }

        private bool CanLogin(object obj) {
            return !(string.IsNullOrWhiteSpace(UserName) || string.IsNullOrWhiteSpace(Password));
        }

        private async Task Login() {
            try {
                // IsLoginEnabled is false for the whole call and restored in finally, whether the
                // manager returns or throws. Any exception becomes LoginResult.Error and is logged
                // with the user name.
                IsLoginEnabled = false;
                LoginResult = await _cynoRiaManager.LoginAsync(UserName, Password, true);
            } catch (Exception ex) {
                LoginResult = CynoRia.Enums.LoginResult.Error;
                _log?.Error($"Failed to login for {UserName}", ex);
            } finally {
                IsLoginEnabled = true;
            }
        }

        private void ForgotPassword(object obj) {
            _cynoRiaManager.OpenForgotPasswordWebsite();
        }
    }
}
