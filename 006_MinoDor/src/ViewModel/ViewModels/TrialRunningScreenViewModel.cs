/*
 * Trial-running screen: it passes the TrialWithin dialog to the trial base and names its own
 * telemetry actions.
 */
using MinoDor.Model.Enums;
using MinoDor.Model.Pricing.Remote.Enums;
using MinoDor.Model.TrialScreen;
using CytaLin.Commons.Interfaces;

namespace MinoDor.ViewModel.ViewModels
{
    public class TrialRunningScreenViewModel : TrialScreenViewModel
    {
        public override string TelemetryClickEventAction => "trial_running_clicked";

        public override string TelemetryShownEventAction => "trial_running_shown";

        public TrialRunningScreenViewModel(TrialScreenParameter parameter, ICytaLin log = null) : base(parameter, Dialog.TrialWithin, log) { }
    }
}
