/*
 * Declares the contract for the registration window's view model: a string SelectedView, a
 * Register call and a status query that both take a CultureInfo and return a RegistrationStatus,
 * and a close event that carries a RegistrationStatus.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using PrinoTia.Model.Registration.Enums;

namespace PrinoTia.ViewModel.Interfaces
{
    public interface IRegistrationViewModel
    {
        String SelectedView { get; set; }

        event EventHandler<RegistrationStatus> CloseRegistrationWindowHandler;

        /// <summary>
        /// skipChecks defaults to false, so callers that omit it get the checked path.
        /// </summary>
        Task<RegistrationStatus> Register(CultureInfo cultureInfo, Boolean skipChecks = false);

        void CloseRegistration();

        Task<RegistrationStatus> GetRegistrationStatus(CultureInfo cultureInfo);
        void SetViewBasedOnRegistrationStatus(RegistrationStatus status);
        /// <summary>
        /// Each Show method takes one object argument, the same shape as the Action&lt;object&gt;
        /// callbacks that IMediator.Register accepts.
        /// </summary>
        void ShowSoftError(object obj);
        void ShowFatalError(object obj);
        void ShowSuccessView(object obj);
        void ShowUnlockKeyView(object obj);
        void ShowPleaseWaitView(object obj);
        void ShowOnlineRegistrationView(object obj);
        void ShowWaitingForActivationView(object obj);
    }
}
