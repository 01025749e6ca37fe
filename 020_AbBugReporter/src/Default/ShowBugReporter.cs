using System;

namespace DradeRiaDefault
{
    /// <summary>
    /// Shows the bug reporter for an unhandled exception.
    /// </summary>
    public delegate void ShowBugReporter(Exception exception);
}
