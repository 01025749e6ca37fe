using System;
using AlbeLix.Helpers;

namespace CynoRia.Model;

/// <summary>
/// The subscription as the licence server reported it; a NextRenewal in year 9999 means lifetime.
/// </summary>
[Serializable]
public class SubscriptionData
{
    public bool Active { get; set; }

    public DateTime LicenseExp { get; set; }

    public DateTime NextRenewal { get; set; }

    /// <summary>
    /// When the licence was received; offline access counts from here.
    /// </summary>
    public DateTime TokenIssuedDate { get; set; }

    public TimeSpan TimeSpanUntilSubscriptionExpires => LicenseExp - DateTimeProvider.UtcNow;
}
