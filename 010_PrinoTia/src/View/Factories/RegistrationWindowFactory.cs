/*
 * Maps a PrinoTiaType value to the WPF window class and the window view model for that product
 * edition. GetNewRegistrationWindowInstance builds the window by reflection from the type that
 * GetNewRegistrationWindowType picks, so every returned type needs a public parameterless
 * constructor.
 */
using System;
using System.Windows;
using PrinoTia.Model.Enums;
using PrinoTia.View.Windows;
using PrinoTia.View.Windows.MelvaLio;
using PrinoTia.ViewModel.Interfaces;
using PrinoTia.ViewModel.Mediator.Interfaces;
using PrinoTia.ViewModel.ViewModels.MelvaLio;
using PrinoTia.ViewModel.ViewModels.Normal;

namespace PrinoTia.View.Factories
{
   public static class RegistrationWindowFactory
   {
      public static Window GetNewRegistrationWindowInstance(PrinoTiaType registrationType)
      {
         // A new window is created on every call, and the cast throws if the chosen type is not a
         // Window.
         return (Window)Activator.CreateInstance(GetNewRegistrationWindowType(registrationType));
      }

      internal static Type GetNewRegistrationWindowType(PrinoTiaType registrationType)
      {
         switch (registrationType)
         {
            case PrinoTiaType.License:
               return typeof(LicenseRegistrationWindow);
            case PrinoTiaType.Login:
               return typeof(LoginRegistrationWindow);
            case PrinoTiaType.MelvaLio:
               return typeof(BrameVelWindow);
            // Any value not listed above, Normal included, gets DefaultRegistrationWindow.
            default:
               return typeof(DefaultRegistrationWindow);
         }
      }

      public static IRegistrationWindowViewModel GetNewRegistrationWindowViewModel(
         PrinoTiaType registrationType,
         IMediator mediator)
      {
         switch (registrationType)
         {
            case PrinoTiaType.MelvaLio:
               return (IRegistrationWindowViewModel)new BrameVelWindowViewModel(mediator);
            // Only MelvaLio has its own window view model, and every other edition shares
            // RegistrationWindowViewModel.
            default:
               return (IRegistrationWindowViewModel)new RegistrationWindowViewModel(mediator);
         }
      }
   }
}
