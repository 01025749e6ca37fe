/*
 * Trial-over screen whose first-time-discount flag picks both the dialog passed to the trial base
 * and the click and shown telemetry names, which the constructor fixes once.
 */
using MinoDor.Model.Enums;
using MinoDor.Model.Pricing.Remote.Enums;
using MinoDor.Model.TrialScreen;
using CytaLin.Commons.Interfaces;

namespace MinoDor.ViewModel.ViewModels
{
    public class TrialOverScreenViewModel : TrialScreenViewModel
    {
        public override string TelemetryClickEventAction { get; }

        public override string TelemetryShownEventAction { get; }

        public TrialOverScreenViewModel(TrialScreenParameter parameter, ICytaLin log = null, bool firstTimeDiscount = false) : base(parameter, firstTimeDiscount ? Dialog.TrialOverFirstTime : Dialog.TrialOver, log)
        {
            TelemetryClickEventAction = firstTimeDiscount ? "trial_over_firsttime_clicked" : "trial_over_clicked";
            TelemetryShownEventAction = firstTimeDiscount ? "trial_over_firsttime_shown" : "trial_over_shown";
        }
    }
}
