using System.Globalization;
using System.Linq;

namespace AlbeLix.Helpers
{
    public static class CultureHelper
    {
        /// <summary>
        /// This method checks if a culture with a specific name exists.
        /// </summary>
        /// <param name="cultureName">The name of the culture to check the existance of.</param>
        /// <returns>true if the culture exists and false if not.</returns>
        [System.Obsolete("Use DoesCultureExist instead.")]
        public static bool IsCultureExist(string cultureName) => DoesCultureExist(cultureName);
        
        /// <summary>
        /// This method checks if a culture with a specific name exists.
        /// </summary>
        /// <param name="cultureName">The name of the culture to check the existance of.</param>
        /// <returns>true if the culture exists and false if not.</returns>
        public static bool DoesCultureExist(string cultureName)
        {
            // Null or empty names return false without listing the cultures.
            if (string.IsNullOrEmpty(cultureName)) return false;
            // Matching ignores case, so "EN-us" matches "en-US"; the full culture list is built on
            // every call.
            return CultureInfo.GetCultures(CultureTypes.AllCultures)
                .Any(culture => string.Equals(culture.Name, cultureName, System.StringComparison.CurrentCultureIgnoreCase));
        }
    }
}
