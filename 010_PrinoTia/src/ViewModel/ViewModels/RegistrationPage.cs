/*
 * String constants that name the registration pages; each value equals its constant's name, and
 * they fit the string SelectedView property of IRegistrationViewModel.
 */
namespace PrinoTia.ViewModel.ViewModels
{
    public static class RegistrationPage
    {
        /// <summary>
        /// There is a single error page here, while the mediator tokens split errors into soft and
        /// fatal.
        /// </summary>
        public const string ErrorView = "ErrorView";
        public const string LoginOnlineRegistrationView = "LoginOnlineRegistrationView";
        public const string OnlineRegistrationView = "OnlineRegistrationView";
        public const string PleaseWaitView = "PleaseWaitView";
        public const string SuccessView = "SuccessView";
        public const string UnlockKeyView = "UnlockKeyView";
        public const string WaitingForActivationView = "WaitingForActivationView";
    }
}
