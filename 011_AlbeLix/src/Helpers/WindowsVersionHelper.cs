/*
 * Reads operating system details from the WMI Win32_OperatingSystem class and exposes them as
 * cached static properties and as a ClientOS object. The static constructor runs once, before
 * first use of the class. It reads the WMI row, maps OSType and Version to a WindowsVersion value,
 * looks up an update name and builds a readable version string. If anything fails there, it falls
 * back to UnknownVersion. GetClientOsInfo combines those cached values with a fresh WMI read for
 * platform, edition, build and service pack, and with Is64bit, which asks kernel32 for the WOW64
 * system directory.
 */
namespace AlbeLix.Helpers;
using Models;
using System;
using System.Globalization;
using System.Linq;

using System.Management; using System.Text; // Management only available for .NET on Windows

public static class WindowsVersionHelper
{
    #region private struct
    /// <summary>
    /// Holds one Win32_OperatingSystem row as strings; Edition is filled separately from the
    /// numeric SKU.
    /// </summary>
    private struct OperatingSystemDetails
    {
        public string Revision;
        public string PlatformVersion;
        public string ServicePack;
        public ushort Type;
        public string VersionString;
        public string BuildNumber;
        public string Edition;
        public string OsArchitecture;
    }
    #endregion

    [System.Runtime.InteropServices.DllImport("kernel32.dll")]
    private static extern uint GetSystemWow64Directory(StringBuilder lpBuffer, uint uSize);
        
    #region properties
    /// <summary>
    /// These three values are set by the static constructor. If it fails before UpdateVersion is
    /// assigned, UpdateVersion stays null.
    /// </summary>
    public static string VersionString { get; set; }
    public static WindowsVersion Version { get; set; }
    public static string UpdateVersion { get; set; }
    #endregion

    #region constructor
    /// <summary>
    /// Version and UpdateVersion are derived from the raw WMI values before VersionString is
    /// extended. Each non-empty part is appended in order: for example, caption "C", architecture
    /// "A", version "10.0.1" and build "1" give "C, A, Version 10.0.1, Build 1".
    /// </summary>
    static WindowsVersionHelper()
    {
        try
        {
            var os = ReadManagementObject();

            Version = GetWindowsVersion(os.Type, os.PlatformVersion);
            VersionString = os.VersionString;
            UpdateVersion = GetUpdateVersion(Version, os.PlatformVersion);
            if (!string.IsNullOrEmpty(os.OsArchitecture))
            {
                VersionString += ", " + os.OsArchitecture;
            }

            if (!string.IsNullOrEmpty(os.Revision))
            {
                VersionString += ", Revision " + os.Revision;
            }

            if (!string.IsNullOrEmpty(os.ServicePack))
            {
                VersionString += ", " + os.ServicePack;
            }

            if (!string.IsNullOrEmpty(os.PlatformVersion))
            {
                VersionString = VersionString + ", Version " + os.PlatformVersion;
            }

            if (!string.IsNullOrEmpty(os.BuildNumber))
            {
                VersionString = VersionString + ", Build " + os.BuildNumber;
            }
            
            // Only an empty caption with no appended parts reaches this fallback text.
            if (VersionString == "")
            {
                VersionString = "Unknown Windows-Version";
            }

        }
        catch (Exception)
        {
            // Any exception, from WMI access or from parsing the version, leaves the class usable
            // with placeholder values instead of failing type initialization.
            Version = WindowsVersion.UnknownVersion;
            VersionString = "Unknown Windows-Version";
        }
    }
    #endregion
    #region public static methods

    /// <summary>
    /// Determines whether the OS is 64bit.
    /// </summary>
    /// <returns>true if 64bit</returns>
    public static bool Is64bit()
    {
        // 260 is the buffer capacity in characters. A non-zero return means a WOW64 system
        // directory exists, which is the case only on 64-bit Windows; 32-bit Windows returns zero.
        var sb = new StringBuilder(260);
        uint result = GetSystemWow64Directory(sb, 260);

        if (result != 0)
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// Gets the windows version.
    /// </summary>
    public static ClientOS GetClientOsInfo()
    {
        // These values come from the cached static properties; Revision comes from the runtime's
        // OSVersion instead of WMI.
        var clientOs = new ClientOS
        {
            Family = "Windows",
            Version = WindowsVersionHelper.Version.ToString(),
            Update = WindowsVersionHelper.UpdateVersion,
            Language = CultureInfo.InstalledUICulture.TwoLetterISOLanguageName,
            Details = WindowsVersionHelper.VersionString,
            NetVersions = FrameworkHelper.GetInstalledNetVersions(),
            Architecture = WindowsVersionHelper.Is64bit() ? 64 : 32,
            Revision = Environment.OSVersion.Version.Revision
        };

        // Failures in this second WMI read are swallowed, so the caller still gets the fields set
        // above.
        try
        {
            var os = ReadManagementObject();

            clientOs.Platform = os.PlatformVersion;
            clientOs.Edition = os.Edition;

            // A build number that does not parse becomes 0.
            int.TryParse(os.BuildNumber, out int parsedBuildNumber);
            clientOs.BuildNumber = parsedBuildNumber;

            // Only the last character of CSDVersion is parsed, so "Service Pack 2" gives 2. A last
            // character that is not a digit leaves ServicePack unset.
            if(!string.IsNullOrEmpty(os.ServicePack) && int.TryParse(os.ServicePack.Substring(os.ServicePack.Length - 1, 1), out int servicePack))
            {
                clientOs.ServicePack = servicePack;
            }
        }
        catch (Exception)
        {
            //ignore
        }

        return clientOs;
    }

    #endregion

    #region private static methods
    private static OperatingSystemDetails ReadManagementObject()
    {
        // Every field except Edition is assigned up front, so that the struct is fully assigned
        // even when the query returns no rows; Edition is set after the loop.
        OperatingSystemDetails info;
        info.Revision = null;
        info.PlatformVersion = null;
        info.ServicePack = null;
        info.Type = 0;
        info.VersionString = null;
        info.BuildNumber = null;
        info.OsArchitecture = null;

        // Stays 0 when the query returns no rows, which makes GetEdition return "Unknown product".
        uint productId = 0; 

        var opSys = "SELECT OSArchitecture, Caption, BuildNumber, OperatingSystemSKU, CSDVersion, OSType, OtherTypeDescription, Version FROM Win32_OperatingSystem";
        using var searcher = new ManagementObjectSearcher(opSys);
        using var results = searcher.Get();

        // Each row overwrites the previous values, so if several rows came back, the last one
        // wins.
        foreach (ManagementObject mo in results)
        {
            using var currentObject = mo;
            info.Revision = mo["OtherTypeDescription"]?.ToString();
            // Version, OSType, Caption, BuildNumber and OSArchitecture are dereferenced directly,
            // so a null value throws; both callers catch exceptions.
            info.PlatformVersion = mo["Version"].ToString();
            info.ServicePack = mo["CSDVersion"]?.ToString();
            info.Type = ushort.Parse(mo["OSType"].ToString());
            info.VersionString = mo["Caption"].ToString();
            info.BuildNumber = mo["BuildNumber"].ToString();
            // The unboxing cast succeeds only if WMI delivers the SKU as a boxed uint.
            productId = (uint) mo["OperatingSystemSKU"];
            info.OsArchitecture = mo["OSArchitecture"].ToString();
        }

        info.Edition = GetEdition(productId);

        return info;
    }

    /// <summary>
    /// platformVersion must have at least three dot-separated parts, the first two numeric. For
    /// example, "10.0.22000" gives major 10, minor 0 and sub "22000"; anything shorter or
    /// non-numeric throws.
    /// </summary>
    private static WindowsVersion GetWindowsVersion(ushort type, String platformVersion)
    {
        // split on dot
        var versions = platformVersion.Split('.');
        int major = int.Parse(versions[0]);
        int minor = int.Parse(versions[1]);
        string sub = versions[2];

        var windowsVersion = WindowsVersion.UnknownVersion;

        // OSType values other than 17 and 18 give UnknownVersion.
        switch (type)
        {
            case 17: // Win9x
                switch (minor) // uses minor ("version number")
                {
                    case 10: windowsVersion = WindowsVersion.Win98; break;
                    case 90: windowsVersion = WindowsVersion.WinME; break;
                }

                break;
            case 18: // WinNT
                switch (major) // uses major ("major version number")
                {
                    case 4: windowsVersion = WindowsVersion.WinNT; break;
                    case 5:
                        switch (minor)
                        {
                            case 0: windowsVersion = WindowsVersion.Win2000; break;
                            case 1: windowsVersion = WindowsVersion.WinXP; break;
                            case 2: windowsVersion = WindowsVersion.WinServer2003; break;
                        }

                        break;
                    case 6:
                        switch (minor)
                        {
                            case 0: windowsVersion = WindowsVersion.WinVista; break;
                            case 1: windowsVersion = WindowsVersion.Win7; break;
                            case 2: windowsVersion = WindowsVersion.Win8; break;
                            case 3: windowsVersion = WindowsVersion.Win81; break;
                        }

                        break;
                    case 10:
                        // For major version 10, the third version part is treated as the build
                        // number.
                        var buildNumber = int.Parse(sub);
                        switch (minor)
                        {
                            case 0:
                                // The checks run in a fixed order: Windows10Version members, then
                                // Windows11Version members, then the three server builds, then any
                                // build above the largest Windows11Version value. A build that
                                // matches none of these and is not above that maximum stays
                                // UnknownVersion.
                                if (Enum.IsDefined(typeof (Windows10Version), int.Parse(sub)))
                                {
                                    windowsVersion = WindowsVersion.Win10;
                                }
                                else if (Enum.IsDefined(typeof (Windows11Version), buildNumber))
                                {
                                    windowsVersion = WindowsVersion.Win11;
                                }
                                else if (buildNumber == (int) ServerVersion.Server2016)
                                {
                                    windowsVersion = WindowsVersion.WinServer2016;
                                }
                                else if (buildNumber == (int) ServerVersion.Server2019)
                                {
                                    windowsVersion = WindowsVersion.WinServer2019;
                                }
                                else if (buildNumber == (int) ServerVersion.Server2022)
                                {
                                    windowsVersion = WindowsVersion.WinServer2022;
                                }
                                else
                                {
                                    // Treat all later builds as Windows 11
                                    var maxWin11Value = Enum.GetValues(typeof (Windows11Version)).Cast<int>().Max();
                                    if (buildNumber > maxWin11Value)
                                    {
                                        windowsVersion = WindowsVersion.Win11;
                                    }
                                }

                                break;
                        }

                        break;
                }

                break;
            default:
                windowsVersion = WindowsVersion.UnknownVersion;
                break;
        }

        return windowsVersion;
    }

    /// <summary>
    /// Returns the enum member name that matches the build number for Win10 or Win11, and an empty
    /// string for other versions, unknown builds or a build that does not parse inside the try.
    /// </summary>
    private static string? GetUpdateVersion(WindowsVersion version, string platformVersion)
    {
        var versions = platformVersion.Split('.');
        var sub = versions[2];

        try
        {
            switch (version)
            {
                case WindowsVersion.Win10:
                    return Enum.GetName(typeof (Windows10Version), int.Parse(sub)) ?? "";
                case WindowsVersion.Win11:
                    return Enum.GetName(typeof (Windows11Version), int.Parse(sub)) ?? "";
                default:
                    return "";
            }
        }
        catch
        {
            return "";
        }
    }

    /// <summary>
    /// Maps the numeric OperatingSystemSKU from WMI to a display name; any value not listed gives
    /// "Unknown product".
    /// </summary>
    private static string GetEdition(uint productId)
    {
        switch (productId)
        {
            case 0x00000001: return "Ultimate";
            case 0x00000002: return "Home Basic";
            case 0x00000003: return "Home Premium";
            case 0x00000004: return "Enterprise";
            case 0x00000005: return "Home Basic N";
            case 0x00000006: return "Business";
            case 0x00000007: return "Server Standard";
            case 0x00000008: return "Server Datacenter (full installation)";
            case 0x00000009: return "Windows Small Business Server";
            case 0x0000000A: return "Server Enterprise (full installation)";
            case 0x0000000B: return "Starter";
            case 0x0000000C: return "Server Datacenter (core installation)";
            case 0x0000000D: return "Server Standard (core installation)";
            case 0x0000000E: return "Server Enterprise (core installation)";
            case 0x0000000F: return "Server Enterprise for Itanium - based Systems";
            case 0x00000010: return "Business N";
            case 0x00000011: return "Web Server (full installation)";
            case 0x00000012: return "HPC Edition";
            case 0x00000013: return "Windows Storage Server 2008 R2 Essentials";
            case 0x00000014: return "Storage Server Express";
            case 0x00000015: return "Storage Server Standard";
            case 0x00000016: return "Storage Server Workgroup";
            case 0x00000017: return "Storage Server Enterprise";
            case 0x00000018: return "Windows Server 2008 for Windows Essential Server Solutions";
            case 0x00000019: return "Small Business Server Premium";
            case 0x0000001A: return "Home Premium N";
            case 0x0000001B: return "Enterprise N";
            case 0x0000001C: return "Ultimate N";
            case 0x0000001D: return "Web Server (core installation)";
            case 0x0000001E: return "Windows Essential Business Server Management Server";
            case 0x0000001F: return "Windows Essential Business Server Security Server";
            case 0x00000020: return "Windows Essential Business Server Messaging Server";
            case 0x00000021: return "Server Foundation";
            case 0x00000022: return "Windows Home Server 2011";
            case 0x00000023: return "Windows Server 2008 without Hyper - V for Windows Essential Server Solutions";
            case 0x00000024: return "Server Standard without Hyper - V";
            case 0x00000025: return "Server Datacenter without Hyper - V (full installation)";
            case 0x00000026: return "Server Enterprise without Hyper - V (full installation)";
            case 0x00000027: return "Server Datacenter without Hyper - V (core installation)";
            case 0x00000028: return "Server Standard without Hyper - V (core installation)";
            case 0x00000029: return "Server Enterprise without Hyper - V (core installation)";
            case 0x0000002A: return "Microsoft Hyper - V Server";
            case 0x0000002B: return "Storage Server Express (core installation)";
            case 0x0000002C: return "Storage Server Standard (core installation)";
            case 0x0000002D: return "Storage Server Workgroup (core installation)";
            case 0x0000002E: return "Storage Server Enterprise (core installation)";
            case 0x0000002F: return "Starter N";
            case 0x00000030: return "Professional";
            case 0x00000031: return "Professional N";
            case 0x00000032: return "Windows Small Business Server 2011 Essentials";
            case 0x00000033: return "Server For SB Solutions";
            case 0x00000034: return "Server Solutions Premium";
            case 0x00000035: return "Server Solutions Premium (core installation)";
            case 0x00000036: return "Server For SB Solutions EM";
            case 0x00000037: return "Server For SB Solutions EM";
            case 0x00000038: return "Windows MultiPoint Server";
            case 0x0000003B: return "Windows Essential Server Solution Management";
            case 0x0000003C: return "Windows Essential Server Solution Additional";
            case 0x0000003D: return "Windows Essential Server Solution Management SVC";
            case 0x0000003E: return "Windows Essential Server Solution Additional SVC";
            case 0x0000003F: return "Small Business Server Premium (core installation)";
            case 0x00000040: return "Server Hyper Core V";
            case 0x00000042: return "Starter E";
            case 0x00000043: return "Home Basic E";
            case 0x00000044: return "Home Premium E";
            case 0x00000045: return "Professional E";
            case 0x00000046: return "Enterprise E";
            case 0x00000047: return "Ultimate E";
            case 0x00000048: return "Server Enterprise (evaluation installation)";
            case 0x0000004C: return "Windows MultiPoint Server Standard (full installation)";
            case 0x0000004D: return "Windows MultiPoint Server Premium (full installation)";
            case 0x0000004F: return "Server Standard (evaluation installation)";
            case 0x00000050: return "Server Datacenter (evaluation installation)";
            case 0x00000054: return "Enterprise N (evaluation installation)";
            case 0x0000005F: return "Storage Server Workgroup (evaluation installation)";
            case 0x00000060: return "Storage Server Standard (evaluation installation)";
            case 0x00000062: return "Windows 8 N";
            case 0x00000063: return "Windows 8 China";
            case 0x00000064: return "Windows 8 Single Language";
            case 0x00000065: return "Windows 8";
            case 0x00000067: return "Professional with Media Center";
            default: return "Unknown product";
        }
    }
    #endregion
}
