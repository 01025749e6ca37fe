/*
 * Restricted-screen variant for a blocked function. It supplies its own title key,
 * already-purchased key and telemetry action names, and passes RestrictedFunctionUpgrade to the
 * base instead of the default Restricted dialog.
 */
using MinoDor.Model.Pricing.Remote.Enums;
using MinoDor.Model.TipScreen;
using CytaLin.Commons.Interfaces;

namespace MinoDor.ViewModel.ViewModels
{
    public class RestrictedFunctionLimitationScreenViewModel : RestrictedScreenBaseViewModel
    {
        protected override string TitleTextKey => "MinoDor.RestrictedFunctionLimitationScreen.Title";

        protected override string AlreadyPurchasedTextKey => "MinoDor.RestrictedFunctionLimitationScreen.AlreadyPurchased";

        public override string TelemetryClickEventAction => "restricted_functionlimitation_clicked";

        public override string TelemetryShownEventAction => "restricted_functionlimitation_shown";

        /// <summary>
        /// Events are labelled with the function telemetry key carried by the parameter.
        /// </summary>
        public override string TelemetryEventLabel => _parameter.FunctionLimitationTelemetryKey;

        private readonly RestrictedScreenParameter _parameter;

        public RestrictedFunctionLimitationScreenViewModel(RestrictedScreenParameter parameter, ICytaLin log = null) : base(parameter, log, Dialog.RestrictedFunctionUpgrade)
        {
            _parameter = parameter;
        }
    }
}
