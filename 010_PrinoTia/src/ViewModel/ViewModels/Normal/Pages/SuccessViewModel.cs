/*
 * Success page whose only action, Done, sends "CloseOnlineRegistrationWindow" through the
 * mediator. The host registration view model answers that message by raising its close-window
 * event.
 */
using AlbeLix.Commands;
using AbLanguage.Interface;
using PrinoTia.Model.Registration.Enums;
using PrinoTia.ViewModel.Interfaces.Pages;
using PrinoTia.ViewModel.Mediator;
using PrinoTia.ViewModel.Mediator.Interfaces;
using System.Windows.Input;

namespace PrinoTia.ViewModel.ViewModels.Normal.Pages
{
    public sealed class SuccessViewModel : RegistrationLanguageViewModelBase, ISuccessViewModel
    {
        private readonly IMediator _mediator;

        public ICommand DoneCommand { get; set; }

        public SuccessViewModel(IMediator mediator, ILanguage language) : base(language)
        {
            _mediator = mediator;
            DoneCommand = new RelayCommand(Done);
        }

        private void Done(object obj)
        {
            // The status travels as the message payload. The host handler does not read it and
            // always reports Registered.
            _mediator.NotifyColleagues("CloseOnlineRegistrationWindow", RegistrationStatus.Registered);
        }
    }
}
