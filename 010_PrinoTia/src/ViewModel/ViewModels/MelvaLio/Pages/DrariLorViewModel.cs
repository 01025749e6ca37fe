/*
 * Online registration page variant that reuses the whole base registration flow unchanged. It only
 * swaps the translation key for its introduction text.
 */
using AlbeLix.Commands;
using AlbeLix.Models;
using AbLanguage.Interface;
using CytaLin.Commons;
using CytaLin.Commons.Interfaces;
using PrinoTia.Model;
using PrinoTia.Model.Interfaces;
using PrinoTia.Model.Providers;
using PrinoTia.Model.Providers.Interfaces;
using PrinoTia.ViewModel.ViewModels.Normal.Pages;
using PrinoTia.ViewModel.Mediator;
using PrinoTia.ViewModel.Mediator.Interfaces;

namespace PrinoTia.ViewModel.ViewModels.MelvaLio.Pages
{
    public sealed class DrariLorViewModel : OnlineRegistrationViewModel
    {
        /// <summary>
        /// Overrides the introduction key exposed by the base page. Every constructor argument
        /// below is passed straight through to the base.
        /// </summary>
        protected override string _introductionTranslationKey => "PrinoTia.MutIntroduction";

        public DrariLorViewModel(IRegistrationManager registrationManager,
            IEmailValidationProvider emailValidationProvider,
            IMediator mediator,
            ICytaLin log,
            AppInformation appInformation,
            ILanguage language) : base(registrationManager, emailValidationProvider, mediator, log, appInformation, language)
        {
        }
    }
}
