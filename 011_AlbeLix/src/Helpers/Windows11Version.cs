namespace AlbeLix.Helpers;

/// <summary>
/// Values are build numbers; all exceed Windows 10 builds, which keeps ordering comparisons
/// consistent across both enums.
/// </summary>
public enum Windows11Version
{
    /// <summary>
    /// THe first release of Windows 11. Aka 21H2.
    /// </summary>
    Win11_21H2 = 22000,

    /// <summary>
    /// THe 2022 release. Aka 22H2.
    /// </summary>
    Win11_22H2 = 22621,

    /// <summary>
    /// THe 2023 release. Aka 23H2.
    /// </summary>
    Win11_23H2 = 22631,

    /// <summary>
    /// THe 2024 release. Aka 24H2.
    /// </summary>
    Win11_24H2 = 26100,

    /// <summary>
    /// The 2025 release. Aka 25H2.
    /// </summary>
    Win11_25H2 = 26200,

    /// <summary>
    /// THe 2026 release, Aka 26H2.
    /// </summary>
    Win11_26H2 = 26300
}
