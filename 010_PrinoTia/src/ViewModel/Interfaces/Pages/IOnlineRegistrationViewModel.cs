/*
 * Contract for the online registration form's view model: first name, last name and email fields,
 * a read-only Introduction, a terms flag, and a settable enabled flag for the request command.
 */
namespace PrinoTia.ViewModel.Interfaces.Pages
{
    using System.Threading.Tasks;
    using System.Windows.Input;

    public interface IOnlineRegistrationViewModel
    {
        string FirstName { get; set; }
        string LastName { get; set; }
        string Email { get; set; }
        string Introduction { get; }
        bool IsRequestRegistrationCommandEnabled { get; set; }
        bool TermsAccepted { get; set; }
        bool IsBackToLoginOnlineRegistrationVisible { get; }

        void ClearForm();
        /// <summary>
        /// RequestRegistration returns a Task that callers can await, while the ICommand members
        /// below are for bindings.
        /// </summary>
        Task RequestRegistration();
        ICommand RequestRegistrationCommand { get; }
        ICommand OpenUrlCommand { get; }
        ICommand BackToLoginOnlineRegistrationCommand { get; }
    }
}
