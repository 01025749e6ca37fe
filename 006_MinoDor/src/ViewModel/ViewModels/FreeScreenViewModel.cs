/*
 * Free-screen variant of the buy screen. It uses Dialog.Free for offer lookups, reports
 * free_clicked and free_shown telemetry, and formats a localized title with the app title or name,
 * re-announcing it when the language changes.
 */
using MinoDor.Model.FreeScreen;
using AbLanguage.Model;
using MinoDor.Model.Pricing.Remote.Enums;
using CytaLin.Commons.Interfaces;

namespace MinoDor.ViewModel.ViewModels {
    public class FreeScreenViewModel : BuyScreenBaseViewModel {
        public string TitleText { get { return string.Format(Language.GetTranslation("MinoDor.FreeScreen.Title"), GetAppTitleOrName()); } }
        public override string TelemetryClickEventAction => "free_clicked";
        public override string TelemetryShownEventAction => "free_shown";

        public FreeScreenViewModel(ICytaLin log, FreeScreenParameter parameter) : base(log, parameter, Dialog.Free) {
        }

        protected override void LanguageChanged(LanguageMeta newLanguage) {
            base.LanguageChanged(newLanguage);
            InvokePropertyChanged(nameof(TitleText));
        }
    }
}
