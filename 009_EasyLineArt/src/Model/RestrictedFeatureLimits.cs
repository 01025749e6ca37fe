using System;
using AlbeLix.Models;
using AlbeLix.Models.Enums;
using MinoDor;
using PrinoTia;

namespace EasyLineArt.Model;

/// <summary>
/// Decides which builds face the weekly generate/print cap and which styles and views are locked.
/// </summary>
public static class RestrictedFeatureLimits
{
    /// <summary>
    /// Trial / activation-required / Unregistered Rental builds: cap custom AI generations and print
    /// combined per calendar week.
    /// </summary>
    public static bool IsRestrictedBuild => IsRestricted(AbstractApplication.AppInformation);

    /// <param name="appInformation">Pass <c>null</c> only in tests (no restrictions).</param>
    public static bool IsRestricted(AppInformation appInformation)
    {
        // A null app information means no restriction at all.
        if (appInformation == null)
        {
            return false;
        }

        if (appInformation.Purpose is Purpose.Trial or Purpose.ActivationRequired)
        {
            return true;
        }

        // Any purpose other than trial, activation-required or registered rental is unrestricted.
        if (appInformation.Purpose != Purpose.RentalRegistered)
        {
            return false;
        }

        // A registered-rental build is restricted only once registration is composed and reports
        // an unregistered application type.
        return PrinoTiaFacade.IsComposed && PrinoTiaFacade.ApplicationType == ApplicationType.Unregistered;
    }

    /// <summary>
    /// Registered rental (full AI pipeline): no weekly generate/print cap.
    /// </summary>
    public static bool IsCustomImageGenerationAndPrintLimitExceeded(int generationAndPrintCountThisWeek) =>
        IsRestrictedBuild && generationAndPrintCountThisWeek >= MaxUserImageGenerationLimit;

    /// <summary>
    /// With a count starting at zero, the third action reaches the cap: counts 0, 1 and 2 pass, 3
    /// is refused.
    /// </summary>
    public const int MaxUserImageGenerationLimit = 3;

    /// <summary>
    /// Only Live Mirror counts as premium, and this check ignores the build type.
    /// </summary>
    public static bool IsPremiumPanel(Enums.MainWindowView panel) => panel == Enums.MainWindowView.LiveMirror;

    public static bool IsAnimeStyleRestricted(Enums.LineArtModelStyle modelStyle) =>
        IsRestrictedBuild && modelStyle == Enums.LineArtModelStyle.Anime;

    /// <summary>
    /// Start of the ISO calendar week (Monday 00:00) for <paramref name="date" />'s local day.
    /// </summary>
    public static DateTime GetWeekStart(DateTime date)
    {
        // DayOfWeek runs Sunday=0 to Saturday=6, so subtracting one makes Monday 0; Sunday gives
        // -1 and is mapped to 6.
        var daysSinceMonday = (int)date.DayOfWeek - 1;
        if (daysSinceMonday < 0)
        {
            daysSinceMonday = 6;
        }

        // Example: Sunday 14:30 goes back six days to Monday, then .Date drops the time to 00:00.
        return date.AddDays(-daysSinceMonday).Date;
    }

    /// <summary>
    /// First instant of the next calendar week (next Monday 00:00).
    /// </summary>
    public static DateTime GetNextWeekStart(DateTime date)
    {
        var daysSinceMonday = (int)date.DayOfWeek - 1;
        if (daysSinceMonday < 0)
        {
            daysSinceMonday = 6;
        }

        // Always between 1 and 7, so a Monday input returns the following Monday, never itself.
        var daysUntilNextMonday = 7 - daysSinceMonday;
        return date.AddDays(daysUntilNextMonday).Date;
    }
}
