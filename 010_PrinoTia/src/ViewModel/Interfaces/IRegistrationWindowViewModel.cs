/*
 * Declares a one-member contract for a registration window view model: a parameterless Close
 * method.
 */
namespace PrinoTia.ViewModel.Interfaces
{
    public interface IRegistrationWindowViewModel
    {
        void Close();
    }
}
