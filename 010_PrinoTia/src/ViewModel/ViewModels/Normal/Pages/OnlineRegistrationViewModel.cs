/*
 * Default online registration page that only forwards its services to
 * OnlineRegistrationBaseViewModel. It is left unsealed so page variants can derive from it and
 * override details such as the introduction key.
 */
using AlbeLix.Models;
using AbLanguage.Interface;
using CytaLin.Commons;
using CytaLin.Commons.Interfaces;
using PrinoTia.Model;
using PrinoTia.Model.Interfaces;
using PrinoTia.Model.Providers;
using PrinoTia.Model.Providers.Interfaces;
using PrinoTia.ViewModel.Mediator;
using PrinoTia.ViewModel.Mediator.Interfaces;

namespace PrinoTia.ViewModel.ViewModels.Normal.Pages
{
    public class OnlineRegistrationViewModel : OnlineRegistrationBaseViewModel
    {

        public OnlineRegistrationViewModel(IRegistrationManager registrationManager,
            IEmailValidationProvider emailValidationProvider,
            IMediator mediator,
            ICytaLin log,
            AppInformation appInformation,
            ILanguage language)
            : base(registrationManager, emailValidationProvider, mediator, log, appInformation, language)
        {

        }
    }
}
