/*
 * Backs the unlock key page for offline registration. Each edit of UnlockCode strips whitespace,
 * validates the key against the app name, and records a translated error under the property name.
 * It then recomputes whether the unlock command may run, and changing TermsAccepted recomputes
 * that too. Running the command registers the program offline with the key on a background task
 * and announces success, or logs and shows the fatal error page if that task faults. A language
 * change revalidates a non-empty key so the error text follows the new language.
 */
using AlbeLix.Commands;
using AlbeLix.Helpers;
using AlbeLix.Models;
using AbLanguage.Interface;
using CytaLin.Commons;
using CytaLin.Commons.Interfaces;
using PrinoTia.Model;
using PrinoTia.Model.Interfaces;
using PrinoTia.Model.Providers;
using PrinoTia.Model.Providers.Interfaces;
using PrinoTia.ViewModel.Interfaces.Pages;
using PrinoTia.ViewModel.Mediator;
using PrinoTia.ViewModel.Mediator.Interfaces;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace PrinoTia.ViewModel.ViewModels.Normal.Pages
{
    public sealed class UnlockKeyViewModel : RegistrationLanguageViewModelBase, IUnlockKeyViewModel
    {
        private readonly AppInformation _appInformation;
        private readonly ICytaLin _log;
        private readonly IMediator _mediator;
        private readonly IUnlockKeyValidationProvider _unlockKeyValidationProvider;
        private readonly IRegistrationManager _registrationManager;

        private string _applicationTitle;

        /// <summary>
        /// Backs the unlock command's can-execute check. It starts false and afterwards is written
        /// only by EvaluateStatus.
        /// </summary>
        private bool _isUnlockCodeCommandEnabled;

        /// <summary>
        /// The value is stored first, then re-evaluated, so EvaluateStatus sees the new value.
        /// </summary>
        public bool TermsAccepted { get => _termsAccepted; set { SetProperty(ref _termsAccepted, value); EvaluateStatus(); } }

        public string UnlockCode
        {
            get => _unlockCode; set
            {
                // The cleaned value, not the typed one, is what gets stored, validated and later
                // sent for offline registration.
                value = StringHelper.RemoveWhiteSpaces(value);

                SetProperty(ref _unlockCode, value);
                // Validation runs before EvaluateStatus, which reads HasErrors, so the error state
                // for the new key is in place first.
                ValidateUnlockKey(value);
                EvaluateStatus();
            }
        }

        public bool IsUnlockCodeCommandEnabled
        {
            get => _isUnlockCodeCommandEnabled;
            set => SetProperty(ref _isUnlockCodeCommandEnabled, value);
        }

        public string ContactUrl { get; }

        public string ApplicationTitle { get => _applicationTitle; set => SetProperty(ref _applicationTitle, value); }
        public ICommand OpenUrlCommand { get; }
        public ICommand ShowOnlineRegistrationViewCommand { get; }
        public ICommand UnlockCodeCommand { get; }

        private string _unlockCode;
        private bool _termsAccepted;

        public UnlockKeyViewModel(IUnlockKeyValidationProvider unlockKeyValidationProvider,
            IMediator mediator,
            ICytaLin log,
            IRegistrationManager registrationManager,
            AppInformation appInformation,
            ILanguage language,
            string contactUrl)
                   : base(language)
        {
            Guard.ThrowIfNull(unlockKeyValidationProvider);
            Guard.ThrowIfNull(mediator);
            Guard.ThrowIfNull(log);
            Guard.ThrowIfNull(appInformation);
            Guard.ThrowIfNull(registrationManager);
            _registrationManager = registrationManager;
            _unlockKeyValidationProvider = unlockKeyValidationProvider;
            _mediator = mediator;
            _log = log;
            _appInformation = appInformation;
            ContactUrl = contactUrl;

            ApplicationTitle = _appInformation.Title;
            IsUnlockCodeCommandEnabled = false;
            // The command can run only while IsUnlockCodeCommandEnabled is true: the key is valid,
            // no errors are recorded, and the terms are accepted.
            UnlockCodeCommand = new RelayCommand(UnlockProgram, x => IsUnlockCodeCommandEnabled);
            ShowOnlineRegistrationViewCommand = new RelayCommand(ShowOnlineRegistrationView);
            OpenUrlCommand = new OpenUrlCommand();
        }

        public void UnlockProgram(object obj)
        {
            // The continuation runs only when the task faults, for example when
            // RegisterProgramOffline throws; on success the task itself has already sent
            // ShowSuccessView. The continuation is not awaited, so UnlockProgram returns at once.
            StartOfflineRegistration().ContinueWith(task =>
           {
               _log.Fatal("Online Registration failed completely", task.Exception);
               _mediator.NotifyColleagues("ShowFatalErrorView");
           }, TaskContinuationOptions.OnlyOnFaulted);
        }

        private Task StartOfflineRegistration()
        {
            // StartNew queues the work to the current task scheduler, normally the thread pool, so
            // both the registration and the mediator message run off the calling thread.
            return Task.Factory.StartNew(() =>
            {
                // ShowSuccessView is sent only if this call returns without throwing; otherwise
                // the fault reaches the continuation in UnlockProgram.
                _registrationManager.RegisterProgramOffline(_appInformation, UnlockCode);
                _mediator.NotifyColleagues("ShowSuccessView"); ;
            });
        }


        public void ShowOnlineRegistrationView(object obj)
        {
            _mediator.NotifyColleagues("ShowOnlineRegistrationView");
        }

        private void EvaluateStatus()
        {
            // All three conditions must hold. The key is checked against the provider again here
            // instead of reusing the result of ValidateUnlockKey.
            IsUnlockCodeCommandEnabled = _unlockKeyValidationProvider.ValidateUnlockKey(_appInformation.AppName, UnlockCode) && !HasErrors && TermsAccepted;
        }

        /// <summary>
        /// When called from the UnlockCode setter, CallerMemberName supplies "UnlockCode", so
        /// errors are keyed by the bound property. Any old entry is removed first so each property
        /// keeps at most one error list. ErrorsChanged fires on both outcomes, so a cleared error
        /// also disappears from the view.
        /// </summary>
        private bool ValidateUnlockKey(string value, [CallerMemberName] string propertyName = null)
        {
            if (string.IsNullOrEmpty(propertyName))
                throw new System.ArgumentNullException(nameof(propertyName));

            if (PropErrors.ContainsKey(propertyName))
                PropErrors.Remove(propertyName);

            bool success = _unlockKeyValidationProvider.ValidateUnlockKey(_appInformation.AppName, value);
            if (!success)
            {
                // The message is translated at validation time, which is why a language change
                // must validate again to update it.
                PropErrors.Add(propertyName, new System.Collections.Generic.List<string> { _language.GetTranslation("PrinoTia", "PrinoTia.ValidateUnlockKey") });
                InvokeErrorsChanged(propertyName);
                return false;
            }
            else
            {
                InvokeErrorsChanged(propertyName);
                return true;
            }
        }

        /// <summary>
        /// Runs the base language handling first, then rebuilds the error. nameof(UnlockCode) is
        /// passed explicitly because CallerMemberName would otherwise supply this method's name. An
        /// empty key is skipped, so a blank field shows no error after a switch.
        /// </summary>
        protected override void OnRegistrationLanguageChanged(AbLanguage.Model.LanguageMeta meta)
        {
            base.OnRegistrationLanguageChanged(meta);
            if (!string.IsNullOrEmpty(UnlockCode))
                ValidateUnlockKey(UnlockCode, nameof(UnlockCode));
        }
    }
}
