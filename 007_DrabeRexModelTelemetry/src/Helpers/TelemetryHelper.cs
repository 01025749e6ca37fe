using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CytaLin.Commons.Interfaces;
using RestSharp;

namespace DrabeRex.Model.Helpers;

/// <summary>
/// Checks and conversions for telemetry: uuids, event dates and the retry-after header.
/// </summary>
public static class TelemetryHelper
{
    private const string RetryAfterHeader = "Retry-After";

    public static bool IsUuid(string value)
    {
        return Guid.TryParse(value, out _);
    }

    /// <summary>
    /// The given date, or now when none is given.
    /// </summary>
    public static DateTime? GetDateTime(DateTime? dateTime)
    {
        return dateTime ?? DateTime.Now;
    }

    public static void ThrowIfNoUuid(this string value)
    {
        if (!IsUuid(value))
            throw new ArgumentException($"'{value}' is no uuid.", nameof(value));
    }

    public static bool RetryAfterHeaderExists(this IEnumerable<HeaderParameter> headers)
    {
        return headers != null && headers.Any(IsRetryAfter);
    }

    /// <summary>
    /// The time after which the server accepts calls again: the header's seconds or date, but at least delayMs from now.
    /// </summary>
    public static DateTime? GetRetryAfterHeaderValue(this IEnumerable<HeaderParameter> headers, int delayMs, ICytaLin logger)
    {
        var earliest = DateTime.Now.AddMilliseconds(delayMs);
        var value = headers?.FirstOrDefault(IsRetryAfter)?.Value?.ToString();
        DateTime retryAfter;
        if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var seconds))
            retryAfter = DateTime.Now.AddSeconds(seconds);
        else if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var date))
            retryAfter = date.ToLocalTime();
        else
        {
            logger?.Warn($"Unreadable {RetryAfterHeader} header: '{value}'");
            return earliest;
        }

        return retryAfter < earliest ? earliest : retryAfter;
    }

    private static bool IsRetryAfter(HeaderParameter header)
    {
        return string.Equals(header?.Name, RetryAfterHeader, StringComparison.OrdinalIgnoreCase);
    }
}
