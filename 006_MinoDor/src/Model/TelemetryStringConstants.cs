/*
 * Fixed telemetry strings: three category names, event names for the limitation screens, and names
 * for application lifecycle events. Each screen event comes as a pair, one name for the screen
 * being shown and one for a click on it.
 */
namespace MinoDor.Model
{
    /// <summary>
    /// These are const fields, so other assemblies compile the values into themselves and see a
    /// change only after they are rebuilt.
    /// </summary>
    public static class TelemetryStringConstants
    {
        public const string ApplicationTelemetryCategory = "application";
        public const string SettingsTelemetryCategory = "settings";
        public const string ScreenEventCategory = "limitation_screens";
        /// <summary>
        /// The FirstTime names are separate events from the plain TrialOver and License ones, not
        /// variants of the same name.
        /// </summary>
        public const string TipTrialFunctionLimitationShown = "tiptrial_functionlimitation_shown";
        public const string TipTrialFunctionLimitationClicked = "tiptrial_functionlimitation_clicked";
        public const string TrialRunningShown = "trial_running_shown";
        public const string TrialRunningClicked = "trial_running_clicked";
        public const string TrialOverFirstTimeShown = "trial_over_firsttime_shown";
        public const string TrialOverFirstTimeClicked = "trial_over_firsttime_clicked";
        public const string TrialOverShown = "trial_over_shown";
        public const string TrialOverClicked = "trial_over_clicked";
        public const string TipShown = "tip_shown";
        public const string TipClicked = "tip_clicked";
        public const string RestrictedShown = "restricted_shown";
        public const string RestrictedClicked = "restricted_clicked";
        public const string RestrictedFunctionLimitationShown = "restricted_functionlimitation_shown";
        public const string RestrictedFunctionLimitationClicked = "restricted_functionlimitation_clicked";
        public const string LicenseShown = "license_shown";
        public const string LicenseClicked = "license_clicked";
        public const string LicenseFirstTimeShown = "license_firsttime_shown";
        public const string LicenseFirstTimeClicked = "license_firsttime_clicked";
        public const string FreeScreenShown = "free_shown";
        public const string FreeScreenClicked = "free_clicked";

        /// <summary>
        /// camelCase, unlike the snake_case values around it.
        /// </summary>
        public const string BrowseToCustomerAccount = "browseToCustomerAccount";
        public const string ApplicationTypeUnrestricted = "application_type_unrestricted";

        /// <summary>
        /// Lifecycle event names, each a single lower-case word.
        /// </summary>
        public const string InstallApplication = "install";
        public const string UninstallApplication = "uninstall";
        public const string StartApplication = "start";
        public const string ShutDownApplication = "shutdown";
    }
}
