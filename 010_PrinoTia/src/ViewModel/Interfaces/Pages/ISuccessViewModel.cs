namespace PrinoTia.ViewModel.Interfaces.Pages
{
    /// <summary>
    /// The success page's view model.
    /// </summary>
    public interface ISuccessViewModel
    {
    }
}
