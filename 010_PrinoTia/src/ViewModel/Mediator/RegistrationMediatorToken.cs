/*
 * String constants shaped as IMediator tokens for the registration flow. Because they are const,
 * their values are compiled into the referencing assemblies, so changing a value means rebuilding
 * those assemblies. Each value must stay distinct from the others, because two equal strings could
 * not be told apart as tokens.
 */
namespace PrinoTia.ViewModel.Mediator
{
    public static class RegistrationMediatorToken
    {
        public const string ShowPleaseWaitView = "ShowPleaseWaitView";
        public const string ShowWaitingForActivation = "ShowWaitingForActivation";
        public const string ShowSuccessView = "ShowSuccessView";
        public const string RequestRegistration = "RequestRegistration";
        public const string StartPollingForActivation = "StartPollingForActivation";
        public const string StopPollingForActivation = "StopPollingForActivation";
        public const string RefreshUserInstance = "RefreshUserInstance";
        public const string RefreshRegistrationForm = "RefreshRegistrationForm";
        public const string ShowOnlineRegistrationView = "ShowOnlineRegistrationView";
        /// <summary>
        /// Unlike the other constants, this value differs from the constant's name. Code that uses
        /// a literal string instead of the constant must use the value, not the name.
        /// </summary>
        public const string ShowLoginOnlineRegistrationView = "ReturnToLoginOnlineRegistrationView";
        public const string ShowUnlockKeyView = "ShowUnlockKeyView";
        public const string CloseOnlineRegistrationWindow = "CloseOnlineRegistrationWindow";
        public const string ShowFatalErrorView = "ShowFatalErrorView";
        public const string ShowSoftErrorView = "ShowSoftErrorView";
        public const string CloseRegistration = "CloseRegistration";
    }
}
