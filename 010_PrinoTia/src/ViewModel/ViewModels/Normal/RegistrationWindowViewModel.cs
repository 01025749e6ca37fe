using AlbeLix.Helpers;
using PrinoTia.ViewModel.Interfaces;
using PrinoTia.ViewModel.Mediator;
using PrinoTia.ViewModel.Mediator.Interfaces;

namespace PrinoTia.ViewModel.ViewModels.Normal
{
    /// <summary>
    /// Turns a window close into the CloseRegistration message, so every registered handler,
    /// including the publisher variant, reacts.
    /// </summary>
    public sealed class RegistrationWindowViewModel : IRegistrationWindowViewModel
    {
        private readonly IMediator _mediator;

        public RegistrationWindowViewModel(IMediator mediator)
        {
            Guard.ThrowIfNull(mediator);

            _mediator = mediator;
        }

        public void Close()
        {
            _mediator.NotifyColleagues("CloseRegistration");
        }
    }
}
