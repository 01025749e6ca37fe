/*
 * Checks that a value is a Style whose TargetType is the given type or derives from it, then
 * returns the result or throws ArgumentException. A null value passes unless isRequired is true.
 */
using System;
using System.Windows;

namespace AlbeLix.Helpers
{
    public static class StyleHelper
    {
        public static void ValidateStyleTargetType(object value, Type targetType, bool isRequired = false)
        {
            if (!IsValidStyleTargetType(value, targetType, isRequired))
            {
                throw new ArgumentException($"Style's TargetType must be {targetType.Name}.");
            }
        }

        public static bool IsValidStyleTargetType(object value, Type targetType, bool isRequired = false)
        {
            if (value is null)
            {
                return isRequired ? false : true;
            }
            else
            {
                // Anything that is not a Style fails. With targetType Control, a Style for Button
                // passes and one for FrameworkElement fails.
                return
                    value is Style style ?
                    targetType.IsAssignableFrom(style.TargetType) ?
                        true
                        : false
                    : false;
            }
        }
    }
}
