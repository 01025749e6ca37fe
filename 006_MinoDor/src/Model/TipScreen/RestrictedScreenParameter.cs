/*
 * Restricted-screen parameter: a FeatureScreenParameter plus a FunctionLimitationTelemetryKey
 * string.
 */
namespace MinoDor.Model.TipScreen
{
    public class RestrictedScreenParameter : FeatureScreenParameter
    {
        public string FunctionLimitationTelemetryKey { get; set; }
    }
}
