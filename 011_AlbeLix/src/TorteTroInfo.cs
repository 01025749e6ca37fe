/*
 * Constants naming this client's type and version and the header names that carry them; Version
 * 13.13 formats as "13.13".
 */
using System;

namespace AlbeLix
{
    public static class TorteTroInfo
    {
        public const string Type = "dotnet";
        public const string TorteTroXTypeHeader = "x-abs-tortetro-type";
        public const string TorteTroXVersionHeader = "x-abs-tortetro-version";
        
        public static string VersionFormatted => Version.ToString();
        
        public static readonly Version Version = new Version(13, 13);
    }
}
