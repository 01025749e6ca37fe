using CytaLin.Commons.Interfaces;
using DrabeRex;
using EasyLineArt.Interfaces;
using System;

namespace EasyLineArt.Services
{
    /// <summary>
    /// Simple wrapper around DrabeRex facade. This avoids hard-coupling the DrabeRex
    /// API into UI view-models and makes tests easier via the ITelemetryService interface.
    /// </summary>
    public sealed class TelemetryService : ITelemetryService
    {
        private readonly ICytaLin _log;
        public TelemetryService(ICytaLin log)
        {
            _log = log;
        }

        public void RecordEvent(string category, string action, string label = null, double value = 0, bool nonInteractive = false)
        {
            // The label and value appear in the log only when the label is non-blank.
            _log?.Info($"{category} : {action}{(string.IsNullOrWhiteSpace(label) ? string.Empty : $" : {label} = {value}")}{(nonInteractive ? " [non-interactive]" : string.Empty)}");
            
            try
            {
                // Telemetry failures are logged and swallowed, so recording an event never throws
                // to callers.
                DrabeRexFacade.AddLocalEventTelemetry(category, action, label, value, eventNonInteraction: nonInteractive);
            }
            catch(Exception ex)
            {
                _log?.Error("Error recording telemetry event.", ex);
            }
        }
    }
}
