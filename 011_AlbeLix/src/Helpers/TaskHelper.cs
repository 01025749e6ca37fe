using System;
using System.Threading.Tasks;
using CytaLin.Commons.Interfaces;
using AlbeLix.Extensions.System.Threading.Tasks;

namespace AlbeLix.Helpers;

/// <summary>
///    Provides methods to run tasks and log errors.
/// </summary>
public static class TaskHelper
{
    /// <summary>
    ///     Run a task and log any exception that happens.
    /// </summary>
    public static Task? RunAsyncMethodAndLogErrors(
        Func<Task>? func,
        ICytaLin logger)
    {
        // Both guards run before func is invoked, so a null argument never starts the task.
        Guard.ThrowIfNull(func, nameof(func));
        Guard.ThrowIfNull(logger, nameof(logger));

        // Exceptions thrown synchronously by func itself are not wrapped by the logging.
        return func!.Invoke().WithExceptionLogging(logger);
    }

}
