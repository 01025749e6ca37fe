/*
 * Contract for an unlock key page view model: an unlock code, a terms flag, a settable
 * command-enabled flag, and two object-parameter actions.
 */
namespace PrinoTia.ViewModel.Interfaces.Pages
{
    public interface IUnlockKeyViewModel
    {
        void UnlockProgram(object obj);
        void ShowOnlineRegistrationView(object obj);
        bool IsUnlockCodeCommandEnabled { get; set; }
        string UnlockCode { get; set; }
        bool TermsAccepted { get; set; }
    }
}
