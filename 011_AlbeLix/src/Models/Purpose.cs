namespace AlbeLix.Models;

/// <summary>
/// Default is last, not the zero value; an uninitialised Purpose reads as Website.
/// </summary>
public enum Purpose
{
    Website,
    Shop,
    Promotion,
    Free,
    Default,
    Subscription,
    Shareware,
    ActivationRequired,

    // Other spellings of the same meanings.
    RentalRegistered = Subscription,
    Trial = Shareware
}
