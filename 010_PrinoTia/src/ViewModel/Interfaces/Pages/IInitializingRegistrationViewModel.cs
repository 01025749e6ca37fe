namespace PrinoTia.ViewModel.Interfaces.Pages
{
    /// <summary>
    /// The initial wait page's view model.
    /// </summary>
    public interface IInitializingRegistrationViewModel
    {
    }
}
