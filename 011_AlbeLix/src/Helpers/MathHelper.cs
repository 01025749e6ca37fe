using System;

namespace AlbeLix.Helpers;

/// <summary>
/// Provides various static (extension) methods to make math operations easier.
/// </summary>
public static class MathHelper
{
    /// <summary>
    /// Clamps the specified double value between a specified minimum and maximum value.
    /// </summary>
    /// <param name="value">The double value.</param>
    /// <param name="min">The minimum.</param>
    /// <param name="max">The maximum.</param>
    /// <returns></returns>
    public static double Clamp( this double value, double min, double max )
    {
        // A reversed range throws even when the value lies inside it, so arguments must be
        // ordered.
        if( max < min )
            throw new ArgumentException( $"{nameof(max)} must be greater than or equal to {nameof(min)}.",
                                         nameof(max) );
        // NaN fails both comparisons below, so it would fall through; returning it explicitly
        // makes that outcome clear.
        if( double.IsNaN( value ) ) return double.NaN;
        if( value < min ) return min;
        if( value > max ) return max;
        return value;
    }

    /// <summary>
    /// Clamps the specified integer value between the specified minimum and maximum values.
    /// </summary>
    /// <param name="value">The integer value.</param>
    /// <param name="min">The minimum.</param>
    /// <param name="max">The maximum.</param>
    /// <returns></returns>
    public static int Clamp( this int value, int min, int max )
    {
        // Custom checks like NaN etc. are not included here because we do not
        // know want matches the caller's expectation. For example, returning
        // min is appropriate for some callers but weird for others.
        if( max < min )
            throw new ArgumentException( $"{nameof(max)} must be greater than or equal to {nameof(min)}.",
                                         nameof(max) );
        
        if( value < min ) return min;
        if( value > max ) return max;
        return value;
    }

    /// <summary>
    /// Interpolates the specified double value linearly.
    /// </summary>
    /// <param name="value1">The first floating point value.</param>
    /// <param name="value2">The second floating point value.</param>
    /// <param name="amount">The amount.</param>
    /// <returns>A linear approximation value based on the given amount.</returns>
    public static double Lerp( double value1, double value2, double amount )
    {
        // amount is not clamped: 0 gives value1, 1 gives value2, and values outside that range
        // extrapolate, e.g. Lerp(10, 20, 1.5) = 25.
        return value1 + ( value2 - value1 ) * amount;
    }

    /// <summary>
    /// Interpolates the specified floating point value linearly.
    /// </summary>
    /// <param name="value1">The first floating point value.</param>
    /// <param name="value2">The second floating point value.</param>
    /// <param name="amount">The amount.</param>
    /// <returns>A linear approximation value based on the given amount.</returns>
    public static float Lerp( float value1, float value2, float amount )
    {
        // Same as the double overload, with float rounding; amount is not clamped.
        return value1 + ( value2 - value1 ) * amount;
    }

    /// <summary>
    /// Determines whether the specified double value is equal to another double value with a determined precision.
    /// </summary>
    /// <param name="value">The double value.</param>
    /// <param name="other">The other double value to compare.</param>
    /// <param name="precision">The precision. The default is 12.</param>
    /// <returns>
    /// <c>true</c> if the specified double value is equal to the other double value; otherwise, <c>false</c>.
    /// </returns>
    public static bool Equals( this double value, double other, byte precision = 12 )
    {
        var diff = Math.Abs( value - other );
        // The tolerance is 10^-precision; with 12 that is 1e-12 for an absolute difference, so
        // very large magnitudes rarely compare equal. Precision 0 gives a tolerance of 1.
        var eps = Math.Pow( 10, -precision );
        // The comparison is strict, so a difference equal to eps counts as not equal, and NaN
        // never equals anything.
        return diff < eps;
    }

    /// <summary>
    /// Determines whether the specified double value is zero compared to a determined precision.
    /// </summary>
    /// <param name="value">The double value.</param>
    /// <param name="precision">The precision. The default is 12.</param>
    /// <returns>
    /// <c>true</c> if the specified double value is zero; otherwise, <c>false</c>.
    /// </returns>
    public static bool IsZero( this double value, byte precision = 12 )
    {
        // Absolute tolerance as in Equals: IsZero(5e-13) is true with the default 12, false with
        // 13.
        return Math.Abs( value ) < Math.Pow( 10, -precision );
    }
}
