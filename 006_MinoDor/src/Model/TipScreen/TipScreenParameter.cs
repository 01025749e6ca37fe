/*
 * Tip-screen parameter: a FeatureScreenParameter plus a FunctionLimitationTelemetryKey string.
 */
namespace MinoDor.Model.TipScreen
{
    public class TipScreenParameter : FeatureScreenParameter
    {
        public string FunctionLimitationTelemetryKey { get; set; }
    }
}
