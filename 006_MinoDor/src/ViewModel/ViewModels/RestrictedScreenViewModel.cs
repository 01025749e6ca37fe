/*
 * Plain restricted screen: it supplies the general restricted title and already-purchased keys and
 * its own telemetry action names, and keeps the base's default Restricted dialog.
 */
using MinoDor.Model.TipScreen;
using CytaLin.Commons.Interfaces;

namespace MinoDor.ViewModel.ViewModels
{
    public class RestrictedScreenViewModel : RestrictedScreenBaseViewModel
    {
        protected override string TitleTextKey => "MinoDor.RestrictedScreen.Title";

        protected override string AlreadyPurchasedTextKey => "MinoDor.RestrictedScreen.AlreadyPurchased";

        public override string TelemetryClickEventAction => "restricted_clicked";

        public override string TelemetryShownEventAction => "restricted_shown";

        public RestrictedScreenViewModel(RestrictedScreenParameter parameter, ICytaLin log = null) : base(parameter, log) {}
    }
}
