namespace AlbeLix.Extensions.System;

/// <summary>
/// Flag helpers for enums.
/// </summary>
public static class EnumExtensions
{
    /// <summary>
    /// True when any bit outside <paramref name="flag"/> is set.
    /// </summary>
    public static bool HasAnyFlagExcept<T>(this T value, T flag) where T : struct, global::System.Enum
        => (global::System.Convert.ToUInt64(value) & ~global::System.Convert.ToUInt64(flag)) != 0;

    /// <summary>
    /// Returns <paramref name="value"/> without the bits of <paramref name="flag"/>.
    /// </summary>
    public static T RemoveFlag<T>(this T value, T flag) where T : struct, global::System.Enum
        => (T)global::System.Enum.ToObject(typeof(T), global::System.Convert.ToUInt64(value) & ~global::System.Convert.ToUInt64(flag));
}
