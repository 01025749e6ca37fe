using global::System.Threading.Tasks;
using CytaLin.Commons.Interfaces;

namespace AlbeLix.Extensions.System.Threading.Tasks;

/// <summary>
/// Logs the exceptions of tasks.
/// </summary>
public static class TaskExtensions
{
    /// <summary>
    /// Logs the task's exceptions when it faults; the returned task completes without rethrowing.
    /// </summary>
    public static Task WithExceptionLogging(this Task task, ICytaLin logger)
        => task.ContinueWith(t =>
        {
            if (t.Exception != null)
                foreach (var exception in t.Exception.Flatten().InnerExceptions)
                    logger.Error("Task failed", exception);
        }, TaskScheduler.Default);

    /// <summary>
    /// Same as <see cref="WithExceptionLogging"/>.
    /// </summary>
    public static Task LogExceptions(this Task task, ICytaLin logger) => task.WithExceptionLogging(logger);
}
