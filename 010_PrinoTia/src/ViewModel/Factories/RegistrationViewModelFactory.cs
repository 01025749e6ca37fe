/*
 * Builds the main registration view model and the online registration page view model for each
 * product edition. Both methods switch on PrinoTiaType and pass the shared mediator, log,
 * registration manager and app information to the chosen class, and Normal or any unlisted value
 * gets the Normal classes. Login is the edition with extra inputs: its main view model needs an
 * email validation provider and a language, and it also takes the settings, while its online page
 * takes the contact URL.
 */
using PrinoTia.Model.Enums;
using PrinoTia.Model.Interfaces;
using PrinoTia.Model.Providers.Interfaces;
using PrinoTia.ViewModel.Interfaces;
using PrinoTia.ViewModel.Interfaces.Pages;
using PrinoTia.ViewModel.Mediator.Interfaces;
using PrinoTia.ViewModel.ViewModels.License;
using PrinoTia.ViewModel.ViewModels.License.Pages;
using PrinoTia.ViewModel.ViewModels.Login;
using PrinoTia.ViewModel.ViewModels.Login.Pages;
using PrinoTia.ViewModel.ViewModels.MelvaLio;
using PrinoTia.ViewModel.ViewModels.MelvaLio.Pages;
using PrinoTia.ViewModel.ViewModels.Normal;
using PrinoTia.ViewModel.ViewModels.Normal.Pages;
using AlbeLix.Helpers;
using AlbeLix.Interfaces;
using AlbeLix.Models;
using AbLanguage.Interface;
using CytaLin.Commons.Interfaces;


namespace PrinoTia.ViewModel.Factories
{
   public static class RegistrationViewModelFactory
   {
      public static IRegistrationViewModel GetNewRegistrationViewModel(
         PrinoTiaType registrationType,
         AppInformation appInformation,
         ICytaLin log,
         IMediator mediator,
         IRegistrationManager registration,
         string contactUrl = null,
         IEmailValidationProvider loginEmailValidationProvider = null,
         ILanguage loginLanguage = null,
         ISettings baseSettings = null)
      {
         switch (registrationType)
         {
            case PrinoTiaType.Normal:
               return new RegistrationViewModel(appInformation, log, mediator, registration);
            case PrinoTiaType.License:
               return new LicenseRegistrationViewModel(appInformation, log, mediator, registration);
            case PrinoTiaType.MelvaLio:
               return new BrameVelViewModel(appInformation, log, mediator, registration);
            case PrinoTiaType.Login:
               // Login is the only edition that checks these optional arguments with
               // Guard.ThrowIfNull before building its view model.
               Guard.ThrowIfNull(loginEmailValidationProvider, nameof(loginEmailValidationProvider));
               Guard.ThrowIfNull(loginLanguage, nameof(loginLanguage));
               
               // Only the Login view model receives baseSettings, which can still be null because
               // that parameter defaults to null and is not checked here.
               return new LoginRegistrationViewModel(appInformation, log, mediator, registration, baseSettings);
            default:
               return new RegistrationViewModel(appInformation, log, mediator, registration);
         }
      }

      /// <summary>
      /// Every edition receives the same six arguments in the same order, except Login, which also
      /// gets contactUrl between the log and the app information. contactUrl defaults to null.
      /// </summary>
      public static IOnlineRegistrationViewModel GetNewOnlineRegistrationViewModel(
         PrinoTiaType registrationType,
         IRegistrationManager registrationManager,
         IEmailValidationProvider emailValidationProvider, 
         IMediator mediator,
         ICytaLin log,
         AppInformation appInformation,
         ILanguage language,
         string contactUrl = null)
      {
         switch (registrationType)
         {
            case PrinoTiaType.Normal:
               return new OnlineRegistrationViewModel(registrationManager, emailValidationProvider, mediator, log, appInformation, language);
            case PrinoTiaType.License:
               return new LicenseOnlineRegistrationViewModel(registrationManager, emailValidationProvider, mediator, log, appInformation, language);
            case PrinoTiaType.Login:
               return new LoginOnlineRegistrationViewModel(registrationManager, emailValidationProvider, mediator, log, contactUrl, appInformation, language);
            case PrinoTiaType.MelvaLio:
               // MelvaLio maps to DrariLorViewModel here, while the method above maps it to
               // BrameVelViewModel.
               return new DrariLorViewModel(registrationManager, emailValidationProvider, mediator, log, appInformation, language);
            default:
               return new OnlineRegistrationViewModel(registrationManager, emailValidationProvider, mediator, log, appInformation, language);
         }
      }
   }
}
