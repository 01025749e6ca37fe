using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace AlbeLix.Helpers;

/// <summary>
/// This <see langword="class"/> provides some <see cref="Dispatcher"/> extension methods to make thread-safe invokes more compact
/// with improved performance at same time.
/// </summary>
public static class DispatcherHelper
{
    /// <summary>
    /// Executes the specified <see cref="Action"/> asynchronously on the thread the <see cref="Dispatcher"/> is associated with,
    /// if invoke is required by calling <see cref="CheckAccess"/>.
    /// </summary>
    /// <param name="dispatcher">The <see cref="Dispatcher"/> to invoke the specified <see cref="Action"/> asynchronously.</param>
    /// <param name="action">The <see cref="Action"/> to execute.</param>
    /// <returns>An awaitable task for the asynchronous call. Will be completed directly if invoke is not required.</returns>
    /// <exception cref="ArgumentNullException">Thrown when either <paramref name="dispatcher"/> or <paramref name="action"/> is null.</exception>
    public static Task InvokeAsyncIfRequired(this Dispatcher dispatcher, Action action)
    {
        if (dispatcher == null)
            throw new ArgumentNullException(nameof(dispatcher));

        if (action == null)
            throw new ArgumentNullException(nameof(action));

        // On the dispatcher thread the action runs at once and synchronously, and exceptions are
        // thrown directly instead of through the task.
        if (dispatcher.CheckAccess())
        {
            action.Invoke();
            return Task.CompletedTask;
        }

        // The returned task completes when the dispatcher has run the action, and it carries any
        // exception the action throws.
        return dispatcher.InvokeAsync(action).Task;
    }

    /// <summary>
    /// Executes the specified <see cref="Func{TResult}"/> synchronously on the thread the <see cref="Dispatcher"/> is associated with,
    /// if invoke is required by calling <see cref="CheckAccess"/>.
    /// </summary>
    /// <typeparam name="T">The type of return value of the specified <see cref="Func{TResult}"/>.</typeparam>
    /// <param name="dispatcher">The <see cref="Dispatcher"/> to invoke the specified <see cref="Func{TResult}"/> synchronously.</param>
    /// <param name="func">The <see cref="Func{TResult}"/> to execute synchronously.</param>
    /// <returns>Return value of the specified <see cref="Func{TResult}"/>.</returns>
    /// <exception cref="ArgumentNullException">Thrown when either <paramref name="dispatcher"/> or <paramref name="func"/> is null.</exception>
    public static T InvokeIfRequired<T>(this Dispatcher dispatcher, Func<T> func)
    {
        if (dispatcher == null)
            throw new ArgumentNullException(nameof(dispatcher));

        if (func == null)
            throw new ArgumentNullException(nameof(func));

        if (dispatcher.CheckAccess())
        {
            return func.Invoke();
        }

        // Dispatcher.Invoke blocks the calling thread until the UI thread has run the function.
        return dispatcher.Invoke(func);
    }

    /// <summary>
    /// Executes the specified <see cref="Action"/> asynchronously on the thread the <see cref="Dispatcher"/> is associated with,
    /// if invoke is required by calling <see cref="CheckAccess"/>.
    /// </summary>
    /// <param name="dispatcher">The <see cref="Dispatcher"/> to invoke the specified <see cref="Action"/> asynchronously.</param>
    /// <param name="action">The <see cref="Action"/> to execute.</param>
    /// <param name="priority">The <see cref="DispatcherPriority"/> that determines in what order the specified <see cref="Action"/> is invoked compared to the other pending operations in the <see cref="Dispatcher"/> queue.</param>
    /// <exception cref="ArgumentNullException">Thrown when either <paramref name="dispatcher"/> or <paramref name="action"/> is null.</exception>
    public static void InvokeIfRequired(this Dispatcher dispatcher, Action action, DispatcherPriority priority = DispatcherPriority.Normal)
    {
        if (dispatcher == null)
        {
            throw new ArgumentNullException(nameof(dispatcher));
        }
        if (action == null)
        {
            throw new ArgumentNullException(nameof(action));
        }

        // On the dispatcher thread the action runs at once and the priority has no effect.
        if (dispatcher.CheckAccess())
        {
            action.Invoke();
        }
        else
        {
            // BeginInvoke queues the action and returns at once, so the caller does not wait and
            // exceptions surface on the dispatcher thread.
            dispatcher.BeginInvoke(action, priority);
        }
    }

    /// <summary>
    /// Executes the specified <see cref="Func{TResult}"/> synchronously on the thread the <see cref="Dispatcher"/> of <paramref name="dispatcherObject"/> is associated with,
    /// if invoke is required by calling <see cref="CheckAccess"/>.
    /// </summary>
    /// <typeparam name="T">The type of return value of the specified <see cref="Func{TResult}"/>.</typeparam>
    /// <param name="dispatcherObject">The <see cref="DispatcherObject"/> where to get <see cref="Dispatcher"/> from to invoke the specified <see cref="Func{TResult}"/> synchronously.</param>
    /// <param name="func">The <see cref="Func{TResult}"/> to execute synchronously.</param>
    /// <returns>Return value of the specified <see cref="Func{TResult}"/>.</returns>
    /// <exception cref="ArgumentNullException">Thrown when (<paramref name="dispatcherObject"/>.Dispatcher and Application.Current.Dispatcher are null) or <paramref name="func"/> is null.</exception>
    public static T InvokeIfRequired<T>(this DispatcherObject dispatcherObject, Func<T> func)
    {
        // A null dispatcher object falls back to the application dispatcher; if both are null, the
        // overload throws ArgumentNullException.
        var dispatcher = dispatcherObject.GetUiDispatcher();

        return dispatcher.InvokeIfRequired(func);
    }

    /// <summary>
    /// Executes the specified <see cref="Action"/> asynchronously on the thread the <see cref="Dispatcher"/> of <paramref name="dispatcherObject"/> is associated with,
    /// if invoke is required by calling <see cref="CheckAccess"/>.
    /// </summary>
    /// <param name="dispatcherObject">The <see cref="DispatcherObject"/> where to get <see cref="Dispatcher"/> from to invoke the specified <see cref="Action"/> asynchronously.</param>
    /// <param name="action">The <see cref="Action"/> to execute.</param>
    /// <exception cref="ArgumentNullException">Thrown when (<paramref name="dispatcherObject"/>.Dispatcher and Application.Current.Dispatcher are null) or <paramref name="action"/> is null.</exception>
    public static void InvokeIfRequired(this DispatcherObject dispatcherObject, Action action)
    {
        var dispatcher = dispatcherObject.GetUiDispatcher();

        dispatcher.InvokeIfRequired(action, DispatcherPriority.Normal);
    }

    /// <summary>
    /// Gets the <see cref="Dispatcher"/> of the <see cref="Application.Current"/>, or <see langword="null"/>.
    /// </summary>
    public static Dispatcher GetUiDispatcher() => GetUiDispatcher(null);

    /// <summary>
    /// Gets the <see cref="Dispatcher"/> of the specified <paramref name="dispatcherObject"/>
    /// if not null otherwise the <see cref="Application.Current"/> but at least <see langword="null"/>.
    /// </summary>
    /// <returns>The <see cref="Dispatcher"/> of the specified <paramref name="dispatcherObject"/>
    /// if not null otherwise the <see cref="Application.Current"/> but at least <see langword="null"/>.
    /// </returns>
    public static Dispatcher GetUiDispatcher(this DispatcherObject dispatcherObject)
    {
        // This can return null when there is neither a dispatcher object nor a current
        // Application.
        return dispatcherObject?.Dispatcher ?? Application.Current?.Dispatcher;
    }
}
