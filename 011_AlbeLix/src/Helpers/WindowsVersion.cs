/*
 * Windows releases numbered from 0; WinServer2016 jumps to 24, so the members after it take 25, 26
 * and 27.
 */
namespace AlbeLix.Helpers;

public enum WindowsVersion
{
    UnknownVersion,
    Win98,
    WinME,
    Win2000,
    WinNT,
    WinServer2003,
    WinXP,
    WinVista,
    Win7,
    Win8,
    Win81,
    Win10,
    WinServer2016 = 24,
    WinServer2019,
    Win11,
    WinServer2022
}
