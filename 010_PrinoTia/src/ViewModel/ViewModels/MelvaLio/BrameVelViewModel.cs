/*
 * Registration host variant that reacts to the "CloseRegistration" mediator message. If the
 * manager reports the app is not registered yet, it registers the program offline before running
 * the base close logic. That base logic cancels any pending online registration call.
 */
using AlbeLix.Models;
using CytaLin.Commons;
using CytaLin.Commons.Interfaces;
using PrinoTia.Model;
using PrinoTia.Model.Interfaces;
using PrinoTia.ViewModel.Mediator;
using PrinoTia.ViewModel.Mediator.Interfaces;

namespace PrinoTia.ViewModel.ViewModels.MelvaLio
{
    public class BrameVelViewModel : Normal.RegistrationViewModel
    {
        private readonly IRegistrationManager _registrationManager;
        private readonly AppInformation _appInformation;

        public BrameVelViewModel(AppInformation appInformation, ICytaLin logger, IMediator mediator, IRegistrationManager registration) : base(appInformation, logger, mediator, registration)
        {
            _appInformation = appInformation;
            _registrationManager = registration;

            // The base constructor also registers its own handler for this same message. The
            // handler here is added on top of that one.
            mediator.Register("CloseRegistration", CloseRegistration);
        }

        private void CloseRegistration(object obj)
        {
            if(!_registrationManager.GotRegisteredAlready(_appInformation))
                _registrationManager.RegisterProgramOffline(_appInformation);

            // Calls the base class's public parameterless overload, which cancels the current
            // online registration token source.
            CloseRegistration();
        }

    }
}
