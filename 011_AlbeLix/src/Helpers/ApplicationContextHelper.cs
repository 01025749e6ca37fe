/*
 * Reports whether the current Windows identity has the built-in Administrator role, and returns
 * false when no identity is found.
 */
using System.Security.Principal;

namespace AlbeLix.Helpers
{
    public static class ApplicationContextHelper
    {
        public static bool IsAdministrator()
        {
            using var identity = WindowsIdentity.GetCurrent();
            if (identity == null) return false;
            var principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
