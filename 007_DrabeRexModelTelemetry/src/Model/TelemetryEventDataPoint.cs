/*
 * An immutable usage event. The constructor fixes every value and turns the optional date into the
 * string that is stored and sent. UserId goes to the base class. SessionId is left for later
 * assignment.
 */
using System;
using System.Globalization;
using DrabeRex.Model.Telemetry.Enums;

namespace DrabeRex.Model.Telemetry.Model;

/// <summary>
/// One usage event with the app's id, version, promo tag and purpose.
/// </summary>
public class TelemetryEventDataPoint : TelemetryDataPointBase
{
    public TelemetryEventDataPoint(TelemetryType telemetryType, string eventCategory, string eventAction, int appId,
        string eventLabel, double eventValue, DateTime? eventDate, string appVersion, string appPromoTag,
        string appPurpose, string userId, bool eventNonInteraction)
    {
        TelemetryType = telemetryType;
        EventCategory = eventCategory;
        EventAction = eventAction;
        AppId = appId;
        EventLabel = eventLabel;
        EventValue = eventValue;
        // The date is formatted as yyyy-MM-dd HH:mm:ss with invariant culture: a 24-hour clock, no
        // fractions and no time zone, independent of the user's locale. A null date leaves
        // EventDate null.
        EventDate = eventDate?.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        AppVersion = appVersion;
        AppPromoTag = appPromoTag;
        AppPurpose = appPurpose;
        // UserId is stored on the base class, where it can still be changed. SessionId is not set
        // here.
        UserId = userId;
        EventNonInteraction = eventNonInteraction;
    }

    public TelemetryType TelemetryType { get; }
    public string EventCategory { get; }
    public string EventAction { get; }
    public int AppId { get; }
    public string EventLabel { get; }
    public double EventValue { get; }
    public string EventDate { get; }
    public string AppVersion { get; }
    public string AppPromoTag { get; }
    public string AppPurpose { get; }
    public bool EventNonInteraction { get; }
}
