using System;

namespace CynoRia.Model;

/// <summary>
/// The licence server's answer for one app: <c>{"active":true,"licenseExp":"...","nextRenewal":"..."}</c>.
/// </summary>
public class LicenseTokenResponse
{
    public bool Active { get; set; }

    public DateTime LicenseExp { get; set; }

    public DateTime NextRenewal { get; set; }
}
