/*
 * Base for restricted screens. Subclasses name the title and already-purchased translation keys,
 * and both texts are formatted with the app title or name from the buy-screen base. A login
 * command closes the screen and restarts the application to show registration. On a language
 * change the base reaction runs first, then both texts are re-raised.
 */
using AlbeLix.Helpers;
using MinoDor.Helpers;
using MinoDor.Model.Interfaces;
using MinoDor.Model.Pricing.Remote.Enums;
using MinoDor.Model.TipScreen;
using AbLanguage.Model;
using CytaLin.Commons.Interfaces;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using AlbeLix.Commands;
using DrabeRex;

namespace MinoDor.ViewModel.ViewModels
{
    public abstract class RestrictedScreenBaseViewModel : BuyScreenBaseViewModel
    {
        protected abstract string TitleTextKey { get; }

        protected abstract string AlreadyPurchasedTextKey { get;  }

        public string TitleText => GetFormattedTranslation(TitleTextKey);

        public string AlreadyPurchasedText => GetFormattedTranslation(AlreadyPurchasedTextKey);

        public ICommand LoginCommand { get; }

        protected RestrictedScreenBaseViewModel(RestrictedScreenParameter parameter, ICytaLin log = null, Dialog dialog = Dialog.Restricted) : base(log, parameter, dialog)
        {
            // The async lambda is handed to a synchronous command, so errors must be caught inside
            // Login itself.
            LoginCommand = new RelayCommand(async _ => await Login());
        }

        protected override void LanguageChanged(LanguageMeta newLanguage)
        {
            base.LanguageChanged(newLanguage);
            InvokePropertyChanged(nameof(TitleText));
            InvokePropertyChanged(nameof(AlreadyPurchasedText));
        }

        private async Task Login()
        {
            _log?.Info("[CMD] Logging in from Restricted Screen");

            try
            {
                // OnClose is raised before the restart begins. An exception from either step is
                // logged and not rethrown.
                Close();
                await RestartWithRegistrationHelper.RestartApplicationAndShowRegistration(_log);
            }
            catch (Exception ex)
            {
                _log?.Error("Unexpected error during login process", ex);
            }
        }

        private string GetFormattedTranslation(string key)
        {
            // The app title or name is passed as the first format argument of the looked-up
            // template.
            return string.Format(Language.GetTranslation(key), GetAppTitleOrName());
        }
    }
}
