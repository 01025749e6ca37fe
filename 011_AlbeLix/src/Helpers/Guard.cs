using System;
using System.Runtime.CompilerServices;
using AlbeLix.Models;

namespace AlbeLix.Helpers
{
    /// <summary>
    ///     This class provides several static methods to verify the state of method parameters to make sure they are not null,
    ///     empty or something else.
    /// </summary>
    public static class Guard
    {
        /// <summary>
        ///     Throws an <see cref="ArgumentNullException" /> if the specified <paramref name="objectToCheck" /> is null.
        /// </summary>
        /// <param name="objectToCheck">The value to verify for null.</param>
        /// <param name="parameterName">The name of the value being verified; the caller's expression by default.</param>
        /// <returns>The checked value.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static T ThrowIfNull<T>(
            T objectToCheck,
            [CallerArgumentExpression(nameof(objectToCheck))] string parameterName = null)
        {
            if (objectToCheck == null)
                throw new ArgumentNullException(parameterName);
            return objectToCheck;
        }

        /// <summary>
        ///     Throws an <see cref="ArgumentNullException" /> if either the specified
        ///     <paramref name="objectToCheck" /> is null or <see cref="string.Empty" /> or it consists only of whitespaces.
        /// </summary>
        /// <param name="objectToCheck">The string value to verify for null.</param>
        /// <param name="parameterName">The name of the value being verified.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ThrowIfNullOrWhitespace(
            string objectToCheck,
            [CallerArgumentExpression(nameof(objectToCheck))] string parameterName = null)
        {
            // Empty and whitespace-only strings also throw ArgumentNullException, not
            // ArgumentException.
            if (string.IsNullOrWhiteSpace(objectToCheck))
                throw new ArgumentNullException(parameterName);
        }

        /// <summary>
        ///     Throws an <see cref="ArgumentOutOfRangeException" /> if the specified <paramref name="objectToCheck" /> is 0 or
        ///     less.
        /// </summary>
        /// <param name="objectToCheck">The value to verify being 0 or less.</param>
        /// <param name="parameterName">The name of the value being verified.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ThrowIfZeroOrLess(
            int objectToCheck,
            [CallerArgumentExpression(nameof(objectToCheck))] string parameterName = null)
        {
            if (objectToCheck <= 0)
                throw new ArgumentOutOfRangeException(parameterName);
        }

        /// <summary>
        ///     Throws an <see cref="ArgumentOutOfRangeException" /> if the specified <paramref name="objectToCheck" /> is less
        ///     than 0.
        /// </summary>
        /// <param name="objectToCheck">The value to verify being less than 0.</param>
        /// <param name="parameterName">The name of the value being verified.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ThrowIfLessThanZero(
            int objectToCheck,
            string parameterName)
        {
            if (objectToCheck < 0)
                throw new ArgumentOutOfRangeException(parameterName);
        }

        /// <summary>
        /// Throws an <see cref="ArgumentOutOfRangeException" /> if the specified <paramref name="objectToCheck" /> is out of bounds.
        /// </summary>
        /// <param name="objectToCheck">The value to verify.</param>
        /// <param name="minValue">The inclusive minimum bound.</param>
        /// <param name="maxValue">The inclusive maximum bound.</param>
        /// <param name="parameterName">The name of the value being verified.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ThrowIfOutOfBounds(
            int objectToCheck,
            int minValue,
            int maxValue,
            string parameterName)
        {
            // Both bounds are inclusive, so minValue and maxValue themselves pass.
            if (objectToCheck > maxValue || objectToCheck < minValue)
            {
                throw new ArgumentOutOfRangeException(parameterName);
            }
        }
        
        /// <summary>
        /// Checks whether the specified appInformation is valid and throws an exception if not.
        /// </summary>
        /// <param name="appInformation">The app information to be checked.</param>
        /// <param name="parameterName">Name of the parameter if an exception is thrown.</param>
        /// <exception cref="ArgumentNullException">Thrown if the passed instance is null or if the features are null.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ValidateAppInformation(AppInformation appInformation, string parameterName)
        {
            ThrowIfNull(appInformation, parameterName);
            // The exception for missing Features is reported under the name "Features", not under
            // parameterName.
            ThrowIfNull(appInformation.Features,nameof(AppInformation.Features));
        }
    }
}
