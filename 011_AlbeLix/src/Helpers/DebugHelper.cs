using System.ComponentModel;

namespace AlbeLix.Helpers
{
    /// <summary>
    ///     Tells whether the code runs inside a designer.
    /// </summary>
    public static class DebugHelper
    {
        /// <summary>
        ///     True when a designer, not the program, has loaded the code.
        /// </summary>
        public static bool IsDesignTime() => LicenseManager.UsageMode == LicenseUsageMode.Designtime;
    }
}
