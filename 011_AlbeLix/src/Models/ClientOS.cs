/*
 * Describes the client operating system, including family, edition, version, build, architecture,
 * language and installed .NET versions, and renders it as text with one "Name:value" line per
 * field.
 */
using System;
using System.Text;

namespace AlbeLix.Models
{
    public class ClientOS
    {
        public ClientOS()
        {
            // Starts empty so ToString and callers can enumerate it at once; the setter may still
            // assign null, which ToString handles.
            NetVersions = new System.Collections.Generic.List<string>();
        }
        public string Family { get; set; }
        public string Edition { get; set; }
        public string Version { get; set; }
        public string Update { get; set; }
        public string Details { get; set; }
        public string Platform { get; set; }
        public int Architecture { get; set; }
        public int Revision { get; set; }
        public string Language { get; set; }
        public int ServicePack { get; set; }
        public int BuildNumber { get; set; }
        public System.Collections.Generic.List<string> NetVersions { get; set; }
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Family:" + Family);
            sb.AppendLine("Edition:" + Edition);
            sb.AppendLine("Version:" + Version);
            // Only this label has a space after the colon.
            sb.AppendLine("Update: " + Update);
            sb.AppendLine("Details:" + Details);
            sb.AppendLine("Architecture:" + Architecture);
            sb.AppendLine("Revision:" + Revision);
            sb.AppendLine("Platform:" + Platform);
            sb.AppendLine("Language:" + Language);
            sb.AppendLine("ServicePack:" + ServicePack);
            sb.AppendLine("BuildNumber:" + BuildNumber);
            // Entries join with a comma and space, e.g. a list of "4.8" and "6.0" gives
            // "NetVersions:4.8, 6.0"; a null list gives "NetVersions:".
            sb.AppendLine("NetVersions:" + (NetVersions != null ? string.Join(", ", NetVersions) : string.Empty));

            return sb.ToString();
        }
    }
}
