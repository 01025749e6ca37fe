/*
 * A flat, JSON-serializable copy of a TelemetryEventDataPoint. Its JsonPropertyName attributes
 * give the snake_case keys that the stored data and the uploaded batch use.
 */
using System.Text.Json.Serialization;
using DrabeRex.Model.Telemetry.Model;

namespace DrabeRex.Model.Telemetry.Local.Models;

/// <summary>
/// A stored event; its JSON form is one entry of the uploaded batch, with the keys of a single send.
/// </summary>
public class LocalTelemetryEventData
{
    /// <summary>
    /// The parameterless constructor lets System.Text.Json create instances when stored data is
    /// read back.
    /// </summary>
    public LocalTelemetryEventData()
    {
    }

    public LocalTelemetryEventData(TelemetryEventDataPoint point)
    {
        // The type is kept as its enum name, so TelemetryType.Event becomes the string "Event".
        TelemetryType = point.TelemetryType.ToString();
        EventCategory = point.EventCategory;
        EventAction = point.EventAction;
        AppId = point.AppId;
        EventNonInteraction = point.EventNonInteraction;
        EventLabel = point.EventLabel;
        EventValue = point.EventValue;
        // EventDate is already formatted by the data point and is copied unchanged; a missing date
        // stays null.
        EventDate = point.EventDate;
        AppVersion = point.AppVersion;
        AppPromoTag = point.AppPromoTag;
        AppPurpose = point.AppPurpose;
        UserId = point.UserId;
        // SessionId comes from the base class and may still be null if nothing set it.
        SessionId = point.SessionId;
    }

    [JsonPropertyName("telemetry_type")] public string TelemetryType { get; set; }
    [JsonPropertyName("event_category")] public string EventCategory { get; set; }
    [JsonPropertyName("event_action")] public string EventAction { get; set; }
    [JsonPropertyName("app_id")] public int AppId { get; set; }
    [JsonPropertyName("event_non_interaction")] public bool EventNonInteraction { get; set; }
    [JsonPropertyName("event_label")] public string EventLabel { get; set; }
    [JsonPropertyName("event_value")] public double EventValue { get; set; }
    [JsonPropertyName("event_date")] public string EventDate { get; set; }
    [JsonPropertyName("app_version")] public string AppVersion { get; set; }
    [JsonPropertyName("app_promo_tag")] public string AppPromoTag { get; set; }
    [JsonPropertyName("app_purpose")] public string AppPurpose { get; set; }
    /// <summary>
    /// The user id is written under the key u_uuid.
    /// </summary>
    [JsonPropertyName("u_uuid")] public string UserId { get; set; }
    [JsonPropertyName("session_id")] public string SessionId { get; set; }
}
