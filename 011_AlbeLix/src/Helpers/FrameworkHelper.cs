/*
 * Lists installed .NET Framework versions as short strings read from the registry setup key. Each
 * subkey named with a leading v is parsed to a number; for 4 and above, the version values of its
 * own subkeys are read too. Every string is added only once. An unreadable entry is skipped, and a
 * failure on the root key leaves the list empty.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Win32;

namespace AlbeLix.Helpers
{
    public static class FrameworkHelper
    {
        public static List<string> GetInstalledNetVersions()
        {
            var net = new List<string>();
            try
            {
                using var baseKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP");

                var versionNames = baseKey.GetSubKeyNames();

                foreach (var name in versionNames)
                {
                    try
                    {
                        var key = name;
                        if (!key.StartsWith("v")) continue;

                        if (name.StartsWith("v")) key = name.Remove(0, 1);
                        // Keeps only major and minor: v4.0.30319 becomes 4.0.30319 and, cut at the
                        // last dot, 4.0. A name with three dots still fails to parse and is
                        // skipped.
                        if (key.IndexOf('.') != key.LastIndexOf('.'))
                        {
                            key = key.Remove(key.LastIndexOf('.'));
                        }

                        var value = Convert.ToDouble(key, CultureInfo.InvariantCulture);
                        if (value >= 4)
                        {
                            using var versionKey = baseKey.OpenSubKey(name);
                            var subVersionNames = versionKey.GetSubKeyNames();

                            foreach (var subVersion in subVersionNames)
                            {
                                try
                                {
                                    using var subVersionKey = versionKey.OpenSubKey(subVersion);

                                    // A missing value returns the int default, whose cast to
                                    // string throws and skips this subkey.
                                    var version = (string)subVersionKey.GetValue("version", 0);
                                    // The first three characters give major.minor, so 4.8.04084
                                    // becomes 4.8; a Client subkey yields 4.8C.
                                    var netVersion = version.Remove(3);

                                    if (!string.IsNullOrWhiteSpace(netVersion) && subVersion == "Client")
                                        netVersion += "C";

                                    if (!string.IsNullOrWhiteSpace(netVersion) && !net.Contains(netVersion))
                                    {
                                        net.Add(netVersion);
                                    }
                                }
                                catch (Exception)
                                {
                                    //ignored
                                }
                            }
                        }

                        // The parsed number is added as well, so 4.0 appears as "4".
                        if (!net.Contains(value.ToString(CultureInfo.InvariantCulture))) net.Add(value.ToString(CultureInfo.InvariantCulture));
                    }
                    catch (Exception)
                    {
                        //ignored
                    }
                }
            }
            catch (Exception)
            {
                //ignored
            }
            return net;
        }
    }
}
