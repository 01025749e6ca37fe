/*
 * Empty page view model for the initializing step that adds nothing to BaseViewModel apart from
 * the page interface.
 */
using AlbeLix.ViewModels;
using PrinoTia.ViewModel.Interfaces.Pages;

namespace PrinoTia.ViewModel.ViewModels.Normal.Pages
{
    public class InitializingRegistrationViewModel : BaseViewModel, IInitializingRegistrationViewModel
    {

    }
}
