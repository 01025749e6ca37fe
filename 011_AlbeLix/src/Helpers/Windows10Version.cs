namespace AlbeLix.Helpers;

/// <summary>
/// Values are the OS build numbers, so comparing a build against these works numerically.
/// </summary>
public enum Windows10Version
{
    /// <summary>
    /// The first release of Windows 10. Aka, 1507.
    /// </summary>
    Win10_1507 = 10240,

    /// <summary>
    /// THe November 2015 update. Aka, build 1511.
    /// </summary>
    Win10_1511 = 10586,

    /// <summary>
    /// The August 2016 update. Aka, build 1607.
    /// </summary>
    Win10_1607 = 14393,

    /// <summary>
    /// The April 2017 update. Aka, build 1703.
    /// </summary>
    Win10_1703 = 15063,

    /// <summary>
    /// The October 2017 update. Aka, build 1709.
    /// </summary>
    Win10_1709 = 16299,

    /// <summary>
    /// The April 2018 update. Aka, build 1803.
    /// </summary>
    Win10_1803 = 17134,

    /// <summary>
    /// The October 2018 update. Aka, build 1809.
    /// </summary>
    Win10_1809 = 17763,

    /// <summary>
    /// The May 2019 update. Aka, build 1903.
    /// </summary>
    Win10_1903 = 18362,

    /// <summary>
    /// The Nov 2019 update. Aka, build 1909.
    /// </summary>
    Win10_1909 = 18363,

    /// <summary>
    /// The May 2020 update. Aka build 2004.
    /// </summary>
    Win10_2004 = 19041,

    /// <summary>
    /// The 2020 Q4 update. Aka build 20H2.
    /// </summary>
    Win10_20H2 = 19042,

    /// <summary>
    /// THe Spring 2021 update. Aka 21H1.
    /// </summary>
    Win10_21H1 = 19043,

    /// <summary>
    /// The November 2021 update. Aka 21H2.
    /// </summary>
    Win10_21H2 = 19044,

    /// <summary>
    /// The 22H2 update.
    /// </summary>
    Win10_22H2 = 19045
}
