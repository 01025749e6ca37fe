/*
 * Trial-screen variant for a limited function. Its TrialFunctionUpgrade dialog makes the trial
 * base pick function-limitation keys while items remain. It also swaps in its own feature-intro
 * key and labels telemetry with the parameter's function key.
 */
using MinoDor.Model.Enums;
using MinoDor.Model.Pricing.Remote.Enums;
using MinoDor.Model.TrialScreen;
using CytaLin.Commons.Interfaces;
using System.Windows;

namespace MinoDor.ViewModel.ViewModels
{
    public class TrialFunctionLimitationScreenViewModel : TrialScreenViewModel
    {
        protected override string _featureIntroKey => "MinoDor.TrialFunctionLimitationScreen.AdvantagesParagraphFallback";

        /// <summary>
        /// The new modifier hides the base property, so the result depends on the static type used:
        /// Collapsed through this type, Visible through TrialScreenViewModel.
        /// </summary>
        public new Visibility ItemsLimitationVisibility => Visibility.Collapsed;

        public override string TelemetryClickEventAction => "tiptrial_functionlimitation_clicked";

        public override string TelemetryShownEventAction => "tiptrial_functionlimitation_shown";

        public override string TelemetryEventLabel => _parameter.FunctionLimitationTelemetryKey;

        public TrialFunctionLimitationScreenViewModel(TrialScreenParameter parameter, ICytaLin log = null) : base(parameter, Dialog.TrialFunctionUpgrade, log) {}
    }
}
