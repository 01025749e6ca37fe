namespace CynoRia.Enums;

/// <summary>
/// Enumeration used to track the connection/login/license state of the installation.
/// </summary>
public enum ConnectionState
{
    /// <summary>
    /// Offline has no text, colour or visual state in ConnectButton.
    /// </summary>
    Connected,
    Disconnected,
    NoSubscription,
    Offline,
    Uninitialized
}
