/*
 * Collects the fields of one bug report and renders them as plain text. The text has four header
 * lines, a blank line, the exception text and, optionally, the log.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace AbBugReporter
{
    /// <summary>
    /// What a bug report holds: the app, the system, the user, the exception and the last log lines.
    /// </summary>
    public class BugReport
    {
        public DateTime CreatedUtc { get; set; }
        public string AppTitle { get; set; }
        public int AppId { get; set; }
        public string Version { get; set; }
        public string BuildNumber { get; set; }
        public string OperatingSystem { get; set; }
        public string Framework { get; set; }
        public string LanguageName { get; set; }
        public string Email { get; set; }
        public string UserId { get; set; }
        public string Exception { get; set; }
        public List<string> Log { get; set; }

        public string ToText(bool includeLog)
        {
            // Example: AppTitle "Foo", AppId 42, Version "2.1" and BuildNumber "7" print
            // "Application: Foo (id 42), version 2.1, build 7". Null fields print as empty text.
            var text = new StringBuilder()
                .AppendLine($"Date (UTC): {CreatedUtc:yyyy-MM-dd HH:mm:ss}")
                .AppendLine($"Application: {AppTitle} (id {AppId}), version {Version}, build {BuildNumber}")
                .AppendLine($"System: {OperatingSystem}, .NET {Framework}, language {LanguageName}")
                .AppendLine($"User: {Email} ({UserId})")
                .AppendLine()
                .AppendLine(Exception);
            // The log section is added only when requested and when there is at least one line, so
            // a null or empty log never prints a bare "Log:" heading.
            if (includeLog && Log != null && Log.Count > 0)
            {
                text.AppendLine().AppendLine("Log:");
                Log.ForEach(line => text.AppendLine(line));
            }

            return text.ToString();
        }
    }
}
