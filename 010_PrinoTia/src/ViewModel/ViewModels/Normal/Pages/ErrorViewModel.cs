/*
 * Backs the error page. It listens for the fatal and soft error mediator messages, extracts a
 * numeric status code from whichever remote response object arrives with the message, and logs it.
 * It also offers commands to go back to online registration or open the contact link. Both
 * messages share ProcessResponse and differ only in the number written to the log.
 */
using AlbeLix.Commands;
using AbLanguage.Interface;
using CytaLin.Commons;
using CytaLin.Commons.Interfaces;
using PrinoTia.Model.Registration.Remote.Enums;
using PrinoTia.Model.Registration.Remote.Models;
using PrinoTia.ViewModel.Interfaces.Pages;
using PrinoTia.ViewModel.Mediator;
using PrinoTia.ViewModel.Mediator.Interfaces;
using Microsoft.Win32;
using System.Windows.Input;

namespace PrinoTia.ViewModel.ViewModels.Normal.Pages
{
    public sealed class ErrorViewModel : RegistrationLanguageViewModelBase, IErrorViewModel
    {
        private readonly ICytaLin _log;
        private readonly IMediator _mediator;

        /// <summary>
        /// Contact link handed in by the constructor, for use with OpenUrlCommand.
        /// </summary>
        public string ContactUrl { get; }

        /// <summary>
        /// -1 when the message carried no recognised response.
        /// </summary>
        private int _errorCode = -1;
        /// <summary>
        /// Changes go through SetProperty so the bound view refreshes the displayed code.
        /// </summary>
        public int ErrorCode
        {
            get { return _errorCode; }
            set { SetProperty(ref _errorCode, value); }
        }



        public ICommand TryAgainCommand { get; }
        public ICommand OpenUrlCommand { get; }


        public ErrorViewModel(ICytaLin log, IMediator mediator, string contactUrl, ILanguage language) : base(language)
        {
            _mediator = mediator;
            _log = log;
            ContactUrl = contactUrl;

            _mediator.Register("ShowFatalErrorView", FatalErrorView);
            _mediator.Register("ShowSoftErrorView", SoftErrorView);

            // TryAgain sends "ShowOnlineRegistrationView", which RegistrationViewModel handles by
            // switching back to the online registration page.
            TryAgainCommand = new RelayCommand(TryAgain);
            OpenUrlCommand = new OpenUrlCommand();
        }

        private void TryAgain(object obj)
        {
            _mediator.NotifyColleagues("ShowOnlineRegistrationView");
        }

        private void SoftErrorView(object obj)
        {
            // 1 marks a soft error in the log text and 2 marks a fatal one; the code extraction is
            // the same for both.
            ProcessResponse(obj, 1);
        }

        private void FatalErrorView(object obj)
        {
            ProcessResponse(obj, 2);
        }

        /// <summary>
        /// The first matching response type wins. Example: a LicenseResponse whose LicenseStatus
        /// casts to 3, sent with the fatal message, sets ErrorCode to 3 and logs "Shown customer
        /// message (#2): ...".
        /// </summary>
        private void ProcessResponse(object obj, int viewIdentifier)
        {
            if (obj is SendActivationLinkResponse sendActivationLinkResponse)
            {
                ErrorCode = (int)(sendActivationLinkResponse.ActivationLinkStatus);
                _log.Info($"Shown customer message (#{viewIdentifier}): {sendActivationLinkResponse}");
            }
            else if (obj is LicenseResponse license)
            {
                ErrorCode = (int)license.LicenseStatus;
                _log.Info($"Shown customer message (#{viewIdentifier}): {license}");
            }
            else if (obj is IsUserInNewsletterResponse isUserInNewsletterResponse)
            {
                ErrorCode = (int)isUserInNewsletterResponse.UserInNewsletterStatus;
                _log.Info($"Shown customer message (#{viewIdentifier}): {isUserInNewsletterResponse}");
            }
            else
            {
                // An object of any other type, or null (for which every type pattern is false),
                // lands here and resets the code to -1.
                _log.Warn($"Unknown response found. No error code found in {obj}");
                ErrorCode = -1;
            }
        }
    }
}
