/*
 * Drives the online registration form: it holds the email, name and terms fields, validates the
 * email as it is typed and enables the request command only when the form is complete. A request
 * shows a wait page, builds or updates the User and asks the registration manager to register
 * online. On any status other than Registered it sends an activation link instead. Every outcome goes
 * to the rest of the dialog as a named mediator message, such as "ShowSuccessView" or
 * "ShowFatalErrorView", so page changes happen in whatever handles those names. Subclasses can
 * override EvaluateStatus, StartRegistration and ClearForm.
 */
using AlbeLix.Commands;
using AlbeLix.Helpers;
using AlbeLix.Models;
using AbLanguage;
using AbLanguage.Interface;
using AbLanguage.Model;
using CytaLin.Commons.Interfaces;
using PrinoTia.Model.Enums;
using PrinoTia.Model.Interfaces;
using PrinoTia.Model.Models;
using PrinoTia.Model.Providers.Interfaces;
using PrinoTia.Model.Registration.Enums;
using PrinoTia.Model.Registration.Remote.Enums;
using PrinoTia.Model.Registration.Remote.Models;
using PrinoTia.ViewModel.Interfaces.Pages;
using PrinoTia.ViewModel.Mediator.Interfaces;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace PrinoTia.ViewModel.ViewModels
{
   public abstract class OnlineRegistrationBaseViewModel : RegistrationLanguageViewModelBase, IOnlineRegistrationViewModel
   {
      protected readonly IRegistrationManager _registrationManager;
      protected readonly IEmailValidationProvider _emailValidationProvider;
      protected readonly IMediator _mediator;
      protected readonly ICytaLin _log;
      protected readonly AppInformation _appInformation;
      /// <summary>
      /// A new source is made for each registration attempt, and the using block in
      /// StartRegistration disposes it when the attempt ends.
      /// </summary>
      protected CancellationTokenSource _cancellationTokenSource;
      /// <summary>
      /// Starts as the user the registration manager already knows, which may be null, and is
      /// replaced by CreateUserIfNecessary when a request starts.
      /// </summary>
      protected User _user;

      private string _email;
      private string _firstName;
      private bool _isRequestRegistrationCommandEnabled;
      private string _lastName;
      private bool _termsAccepted;
      private bool _isValidEmailIndicatorVisible;

      /// <summary>
      /// Controls whether to show the ValidEmailIndicator
      /// </summary>
      public bool IsValidEmailIndicatorVisible
      {
         get => _isValidEmailIndicatorVisible;
         private set => SetProperty(ref _isValidEmailIndicatorVisible, value);
      }

      /// <summary>
      /// Public property for the email bounded to UI 
      /// </summary>
      public string Email
      {
         get
         {
            return _email;
         }
         set
         {
            // The text goes through StringHelper.RemoveWhiteSpaces first, and that result is what
            // gets validated and stored.
            value = StringHelper.RemoveWhiteSpaces(value);

            // The Email error entry must be updated before EvaluateStatus and ValidEmailIndicator
            // read the error state, or the button and the indicator would reflect the previous
            // input.
            ValidateEmail(value);
            SetProperty(ref _email, value);
            EvaluateStatus();
            ValidEmailIndicator();
         }
      }

      /// <summary>
      /// Public property for the firstname bounded to UI 
      /// </summary>
      public string FirstName
      {
         get
         {
            return _firstName;
         }
         set
         {
            // Names are not validated, and a change only re-evaluates whether the request command
            // is enabled.
            SetProperty(ref _firstName, value);
            EvaluateStatus();
         }
      }

      public bool IsRequestRegistrationCommandEnabled
      {
         get
         {
            return _isRequestRegistrationCommandEnabled;
         }
         set
         {
            SetProperty(ref _isRequestRegistrationCommandEnabled, value);
         }
      }

      /// <summary>
      /// Public property for the lastname bounded to UI 
      /// </summary>
      public string LastName
      {
         get
         {
            return _lastName;
         }
         set
         {
            SetProperty(ref _lastName, value);
            EvaluateStatus();
         }
      }

      /// <summary>
      /// Public property for the TermsAccepted bounded to UI 
      /// </summary>
      public bool TermsAccepted
      {
         get
         {
            return _termsAccepted;
         }
         set
         {
            SetProperty(ref _termsAccepted, value);
            EvaluateStatus();
         }
      }

      /// <summary>
      /// Looks up the translation under _introductionTranslationKey and puts the application title in its
      /// first format placeholder.
      /// </summary>
      public string Introduction => string.Format(_language.GetTranslation(_introductionTranslationKey), _appInformation.Title);

      public ICommand RequestRegistrationCommand { get; }
      public ICommand OpenUrlCommand { get; }
      public ICommand ShowUnlockKeyViewCommand { get; }
      public ICommand BackToLoginOnlineRegistrationCommand { get; }

      /// <summary>
      /// Both CanExecute of the back-to-login command and its handler read this flag, so the
      /// command does nothing unless the login feature is on.
      /// </summary>
      public bool IsBackToLoginOnlineRegistrationVisible =>
         _appInformation.Features.LoginEnabled;

      protected virtual string _introductionTranslationKey => "PrinoTia.Introduction";

      protected OnlineRegistrationBaseViewModel(IRegistrationManager registrationManager, IEmailValidationProvider emailValidationProvider, IMediator mediator, ICytaLin log, AppInformation appInformation, ILanguage language) : base(language)
      {
         _registrationManager = registrationManager;
         _emailValidationProvider = emailValidationProvider;
         _mediator = mediator;
         _log = log;
         _appInformation = appInformation;

         // These setters call EvaluateStatus, which reads _appInformation, so they must stay after
         // the field assignments above.
         IsRequestRegistrationCommandEnabled = false;

         TermsAccepted = false;
         _user = _registrationManager.GetUser();
         // Prefill writes the backing fields directly, so a stored email is shown without running
         // ValidateEmail, and the indicator then only checks that the email is non-blank and has
         // no recorded error.
         PrefillUserInformation(_user);
         ValidEmailIndicator();

         OpenUrlCommand = new OpenUrlCommand();
         // CanExecute reads IsRequestRegistrationCommandEnabled, which EvaluateStatus keeps
         // current.
         RequestRegistrationCommand = new RelayCommand(async _ => await RequestRegistration(), x => IsRequestRegistrationCommandEnabled);
         ShowUnlockKeyViewCommand = new RelayCommand(ShowUnlockKeyView);
         BackToLoginOnlineRegistrationCommand = new RelayCommand(BackToLoginOnlineRegistration, a => IsBackToLoginOnlineRegistrationVisible);
      }

      public async Task RequestRegistration()
      {
         _log?.Info("[CMD] Starting to request registration");

         try
         {
            // Any exception from online registration or from sending the activation link, a
            // cancellation included, is logged as fatal and shows the fatal error page.
            await StartRegistration();
         }
         catch (Exception e)
         {
            _log.Fatal("Online Registration failed completely", e);
            _mediator.NotifyColleagues("ShowFatalErrorView");
         }
      }

      public virtual void ClearForm()
      {
      }

      /// <summary>
      /// Also runs once from the base constructor, so the Introduction notice is raised at
      /// construction as well.
      /// </summary>
      protected override void OnRegistrationLanguageChanged(LanguageMeta meta)
      {
         base.OnRegistrationLanguageChanged(meta);
         InvokePropertyChanged(nameof(Introduction));
      }

      protected User CreateUserIfNecessary(User user)
      {
         var instance = user ??
                        new User
                        {
                           Email = Email,
                           FirstName = FirstName,
                           LastName = LastName
                        };

         if (string.IsNullOrWhiteSpace(instance.Email) || !string.Equals(Email, instance.Email) ||
             !string.Equals(FirstName, instance.FirstName) || !string.Equals(LastName, instance.LastName))
         {
            instance.Email = Email;
            instance.FirstName = FirstName ?? instance.FirstName;
            instance.LastName = LastName ?? instance.LastName;
         }

         return instance;
      }

      /// <summary>
      /// Without LiteRegistration the button stays disabled whatever the form holds. With it, the
      /// form needs a non-blank email, no validation errors and accepted terms.
      /// </summary>
      protected virtual void EvaluateStatus()
      {
         if (!_appInformation.Features.LiteRegistration)
         {
            IsRequestRegistrationCommandEnabled = false;
            return;
         }

         IsRequestRegistrationCommandEnabled =
            !string.IsNullOrWhiteSpace(Email) && !HasErrors && TermsAccepted;
      }

      /// <summary>
      /// Prefills UI fields if some sort of user is known
      /// </summary>
      /// <param name="user">Known user or null the first time application is called</param>
      private void PrefillUserInformation(User user)
      {
         if (user is null)
            return;

         _email = user.Email;
         _firstName = user.FirstName;
         _lastName = user.LastName;
      }

      /// <summary>
      /// Determines whether show or not the ValidEmailIndicator
      /// </summary>
      private void ValidEmailIndicator()
      {
         // Reads the backing field, so it also works for the prefilled email, which never went
         // through the setter.
         var showValidEmailIndicator =
            !string.IsNullOrWhiteSpace(_email) &&
            !PropErrors.ContainsKey(nameof(Email));

         IsValidEmailIndicatorVisible = showValidEmailIndicator;
      }

      private void ShowUnlockKeyView(object obj)
      {
         _mediator.NotifyColleagues("ShowUnlockKeyView");
      }

      private void BackToLoginOnlineRegistration(object obj)
      {
         if (!IsBackToLoginOnlineRegistrationVisible)
            return;

         _mediator.NotifyColleagues("ReturnToLoginOnlineRegistrationView");
      }

      protected virtual async Task StartRegistration()
      {
         // The wait page is shown before the user is built and the network call starts.
         _mediator.NotifyColleagues("ShowPleaseWaitView");
         _user = CreateUserIfNecessary(_user);

         // One token is shared by the online registration call and the activation link call that
         // may follow it.
         using (_cancellationTokenSource = new CancellationTokenSource())
         {
            var status = await _registrationManager.RegisterProgramOnline(_appInformation, _cultureInfo,
               _cancellationTokenSource.Token, _user);
            
            switch (status)
            {
               case RegistrationStatus.Registered:
                  _mediator.NotifyColleagues("ShowSuccessView");
                  break;
               // Every status other than Registered falls back to sending an activation link.
               default:
                  await SendActivationLinkAndHandleResponseAsync(_cancellationTokenSource.Token);
                  break;
            }
         }
      }

      protected async Task SendActivationLinkAndHandleResponseAsync(CancellationToken cancellationToken)
      {
         SendActivationLinkResponse response =
            await _registrationManager.SendActivationLink(_user, _appInformation, _cultureInfo, cancellationToken);

         // InvalidInformation is the only status that leads to the soft error page. The other
         // failures and unknown values go to the fatal page, and both pages receive the response
         // as their payload.
         switch (response.ActivationLinkStatus)
         {
            case ActivationLinkStatus.InvalidInformation:
               _log?.Warn("Activation link could not be sent (Invalid information)");
               SoftError(response);

               break;
            case ActivationLinkStatus.InvalidAccessToken:
               _log?.Warn("Activation link could not be sent (Invalid access token)");
               FatalError(response);

               break;
            case ActivationLinkStatus.TooManyRequests:
               _log?.Warn("Activation link could not be sent (Too many requests)");
               FatalError(response);

               break;
            case ActivationLinkStatus.ServerError:
               _log?.Warn("Activation link could not be sent (Server error)");
               FatalError(response);

               break;
            case ActivationLinkStatus.Created:
               _log?.Info("Activation link successfully sent.");
               Success();
               break;
            default:
               _log?.Warn("Activation link could not be sent (Unknown error)");
               FatalError(response);

               break;
         }
      }

      /// <summary>
      /// CallerMemberName fills in "Email" when this is called from the setter, so errors are
      /// stored under the bound property name. Without LiteRegistration it returns true and leaves
      /// the recorded errors as they are.
      /// </summary>
      private bool ValidateEmail(string value, [CallerMemberName] string propertyName = null)
      {
         if (!_appInformation.Features.LiteRegistration)
            return true;

         if (string.IsNullOrEmpty(propertyName))
            throw new ArgumentNullException(nameof(propertyName));

         //Clear any error related to property
         if (PropErrors.ContainsKey(propertyName))
            PropErrors.Remove(propertyName);

         var isEmailValid = _emailValidationProvider.IsEmailValid(value, true).Result;
         if (!isEmailValid)
         {
            PropErrors.Add(propertyName, new List<string>
            {
               _language.GetTranslation(nameof(PrinoTia), "PrinoTia.ErrorEmail")
            });

            InvokeErrorsChanged(propertyName);

            return false;
         }

         // ErrorsChanged is raised on success as well, so the view drops an error it showed for an
         // earlier input.
         InvokeErrorsChanged(propertyName);

         return true;
      }

      protected void Success()
      {
         // The updated user is shared first, so the waiting page and the polling that follow work
         // with the user the link was sent for.
         _mediator.NotifyColleagues("RefreshUserInstance", _user);
         _mediator.NotifyColleagues("ShowWaitingForActivation");
         _mediator.NotifyColleagues("StartPollingForActivation");
      }

      protected void SoftError(object response)
      {
         _mediator.NotifyColleagues("ShowSoftErrorView", response);
      }

      protected void FatalError(object response)
      {
         _mediator.NotifyColleagues("ShowFatalErrorView", response);
      }
   }
}
