namespace MinoDor.Model.TrialScreen
{
    public class TrialScreenParameter : FeatureScreenParameter
    {
        /// <summary>
        /// The optional trial running title key
        /// </summary>
        public string OptionalTrialRunningTitleKey { get; set; } = null;

        /// <summary>
        /// The optional trial over title key
        /// </summary>
        public string OptionalTrialOverTitleKey { get; set; } = null;

        /// <summary>
        /// The optional function limitation title key
        /// </summary>
        public string OptionalFunctionLimitationTitleKey { get; set; } = null;

        /// <summary>
        /// The function limitation telemetry key
        /// </summary>
        public string FunctionLimitationTelemetryKey { get; set; }

        /// <summary>
        /// The items that stayed because of restriction
        /// </summary>
        public int ItemsLeft { get; set; }

        /// <summary>
        /// The max item count in trial mode
        /// </summary>
        public int MaxItems { get; set; }

        /// <summary>
        /// The Trial running introduction description key
        /// </summary>
        public string TrialRunningIntroductionKey { get; set; }

        /// <summary>
        /// The Trial over introduction description key
        /// </summary>
        public string TrialOverIntroductionKey { get; set; }

        /// <summary>
        /// The Function limitation introduction description key
        /// </summary>
        public string FunctionLimitationIntroductionKey { get; set; }

        /// <summary>
        /// The optional Trial max items template key
        /// </summary>
        public string OptionalTrialMaxItemsTemplateKey { get; set; } = null;

        /// <summary>
        /// The optional Trial remaining items template key
        /// </summary>
        public string OptionalTrialRemainingItemsTemplateKey { get; set; } = null;

        /// <summary>
        /// The Optional introduction description key
        /// </summary>
        public string OptionalIntroductionKey { get; set; }
    }
}
