namespace AlbeLix.Helpers;

/// <summary>
/// Windows Server releases; values are build numbers.
/// </summary>
public enum ServerVersion
{
    Server2016 = 14393,
    Server2019 = 17763,
    Server2022 = 20348
}
