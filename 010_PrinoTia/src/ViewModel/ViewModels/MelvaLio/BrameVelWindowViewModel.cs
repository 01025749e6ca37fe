/*
 * Window-level view model that turns a Close request into a "CloseRegistration" mediator message,
 * so registered view models can cancel their work.
 */
using AlbeLix.Helpers;
using PrinoTia.ViewModel.Interfaces;
using PrinoTia.ViewModel.Mediator;
using PrinoTia.ViewModel.Mediator.Interfaces;

namespace PrinoTia.ViewModel.ViewModels.MelvaLio
{
    public class BrameVelWindowViewModel : IRegistrationWindowViewModel
    {
        private readonly IMediator _mediator;

        public BrameVelWindowViewModel(IMediator mediator)
        {
            // A null mediator fails at construction, so Close never dereferences null.
            Guard.ThrowIfNull(mediator);

            _mediator = mediator;
        }

        public void Close()
        {
            _mediator.NotifyColleagues("CloseRegistration");
        }
    }
}
