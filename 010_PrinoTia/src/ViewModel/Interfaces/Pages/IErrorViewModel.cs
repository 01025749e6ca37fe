/*
 * Contract for an error page view model that exposes a readable and writable integer ErrorCode.
 */
namespace PrinoTia.ViewModel.Interfaces.Pages
{
    public interface IErrorViewModel
    {
        int ErrorCode { get; set; }
    }
}
