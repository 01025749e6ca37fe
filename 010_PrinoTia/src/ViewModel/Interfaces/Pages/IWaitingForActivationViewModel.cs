/*
 * Contract with two object-parameter actions, Change and Resend, for a waiting-for-activation
 * page.
 */
namespace PrinoTia.ViewModel.Interfaces.Pages
{
    public interface IWaitingForActivationViewModel
    {
        void Change(object obj);

        void Resend(object obj);
    }
}
