/*
 * Tip screen shown for a limited function. It formats a title with the app title or name, names
 * its telemetry actions, and labels events with the parameter's function key. It passes the
 * DonationFunctionUpgrade dialog to the buy-screen base. On a language change, the base reaction
 * runs and then the title is re-raised.
 */
using MinoDor.Model.Pricing.Remote.Enums;
using MinoDor.Model.TipScreen;
using AbLanguage.Model;
using CytaLin.Commons.Interfaces;

namespace MinoDor.ViewModel.ViewModels
{
    public class TipFunctionLimitationScreenViewModel : BuyScreenBaseViewModel
    {
        private readonly TipScreenParameter _parameter;

        public string TitleText => string.Format(Language.GetTranslation("MinoDor.TipFunctionLimitationScreen.Title"), GetAppTitleOrName());

        public override string TelemetryClickEventAction => "tiptrial_functionlimitation_clicked";

        public override string TelemetryShownEventAction => "tiptrial_functionlimitation_shown";

        public override string TelemetryEventLabel => _parameter.FunctionLimitationTelemetryKey;

        public TipFunctionLimitationScreenViewModel(TipScreenParameter parameter, ICytaLin log = null) : base(log, parameter, Dialog.DonationFunctionUpgrade)
        {
            _parameter = parameter;
        }

        protected override void LanguageChanged(LanguageMeta newLanguage)
        {
            base.LanguageChanged(newLanguage);
            InvokePropertyChanged(nameof(TitleText));
        }
    }
}
