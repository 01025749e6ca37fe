using System;
using System.Threading;
using System.Threading.Tasks;

namespace AlbeLix.Interfaces;

/// <summary>
/// Defines the online status of a service or the overall network.
/// </summary>
[Flags]
public enum OnlineStatus
{
    /// <summary>
    /// The status has not checked yet, or just reset.
    /// </summary>
    None = 0,

    /// <summary>
    /// Both network and service are online and reachable.
    /// </summary>
    Online = 1,

    /// <summary>
    /// The service is online, but an error occurred while fetching the status.
    /// </summary>
    ServerError = 2,

    /// <summary>
    /// The service is online, but a timeout occurred while fetching the status.
    /// </summary>
    ServerUnavailable = 4,

    /// <summary>
    /// THe service is offline or does not have any status page, or it responded empty.
    /// </summary>
    ServiceError = 8,

    /// <summary>
    /// The service is offline or unreacheable.
    /// </summary>
    ServiceUnavailable = 16,

    /// <summary>
    /// The network is offline or unreachable.
    /// </summary>
    NetworkUnavailable = 32,

    /// <summary>
    /// The status check was cancelled.
    /// </summary>
    CheckCanceled = 64
}

/// <summary>
/// OnlineStatus is a Flags enum, but each documented result names a single value.
/// </summary>
public interface IInternetHelper
{
    /// <summary>
    /// Check network connectivity using <see cref="System.Net.NetworkInformation.GetIsNetworkAvailable()"/> method.
    /// Returns's <see cref="true"/> if network is online and <see cref="false"/> if network is offline.
    /// </summary>
    Task<bool> IsOnline();

    /// <summary>
    /// Asynchronously checks network availability by attempting to connect to one or more HTTP endpoints.
    /// Returns an <see cref="OnlineStatus"/> indicating whether the connection succeeded, 
    /// failed due to timeout, or returned an error.
    /// </summary>
    /// <param name="checkDefaultUrls">
    /// If <c>true</c>, performs the check using a predefined set of public endpoints (such as Google, Microsoft, Cloudflare, Amazon, Apple). 
    /// This method bypasses the status cache and does not return a <see cref="true"/> (from internal request failure).
    /// </param>
    /// <param name="cancellationToken">
    /// Optional cancellation token to cancel the web request before timeout.
    /// </param>
    /// <param name="urls">
    /// One or more custom URLs to check if <paramref name="checkDefaultUrls"/> is <c>false</c>.
    /// </param>
    /// <returns>
    /// A <see cref="OnlineStatus"/> representing the result of the check:
    /// <list type="bullet">
    /// <item><description><see cref="OnlineStatus.Online"/> – at least one URL was reachable (HTTP 2xx)</description></item>
    /// <item><description><see cref="OnlineStatus.ServiceError"/> – server returned an error (HTTP 5xx)</description></item>
    /// <item><description><see cref="OnlineStatus.ServiceUnavailable"/> – service is offline or unreachable</description></item>
    /// <item><description><see cref="OnlineStatus.NetworkUnavailable"/> – network has no internet access</description></item>
    /// <item><description><see cref="OnlineStatus.ServerUnavailable"/> – request timed out</description></item>
    /// <item><description><see cref="OnlineStatus.CheckCanceled"/> – cancelled via the cancellation token</description></item>
    /// </list>
    /// </returns>
    Task<OnlineStatus> CheckNetworkStatus(bool checkDefaultUrls = true, CancellationToken? cancellationToken = null, params string[] urls);

    /// <summary>
    /// Asynchronously checks the online status of a service by attempting to send HTTP requests to one or more endpoints.
    /// Returns an <see cref="OnlineStatus"/> indicating the result of the check, such as online, error, or unreachable.
    /// </summary>
    /// <param name="checkDefaultUrls">
    /// If <c>true</c>, performs the check using a predefined set of online service status endpoints (e.g. status.google.com, githubstatus.com). 
    /// This method bypasses the status cache and does not return a <see cref="true"/> (from internal request failure).
    /// </param>
    /// <param name="cancellationToken">
    /// Optional cancellation token to abort the web request before timeout.
    /// </param>
    /// <param name="urls">
    /// One or more URLs to check if <paramref name="checkDefaultUrls"/> is <c>false</c>.
    /// </param>
    /// <returns>
    /// A <see cref="OnlineStatus"/> representing the result of the check:
    /// <list type="bullet">
    /// <item><description><see cref="OnlineStatus.Online"/> – at least one service status endpoint was reachable (HTTP 2xx)</description></item>
    /// <item><description><see cref="OnlineStatus.ServerError"/> – server returned an error (HTTP 5xx)</description></item>
    /// <item><description><see cref="OnlineStatus.ServiceUnavailable"/> – the status check was returned empty</description></item>
    /// <item><description><see cref="OnlineStatus.NetworkUnavailable"/> – network has no internet access</description></item>
    /// <item><description><see cref="OnlineStatus.ServiceUnavailable"/> – service is offline or unreachable</description></item>
    /// <item><description><see cref="OnlineStatus.ServerUnavailable"/> – service is online but the request timed out</description></item>
    /// <item><description><see cref="OnlineStatus.CheckCanceled"/> – operation was cancelled</description></item>
    /// </list>
    /// </returns>
    Task<OnlineStatus> CheckServiceStatus(bool checkDefaultUrls = true, CancellationToken? cancellationToken = null, params string[] urls);

    /// <summary>
    /// Open specific url in default browser.
    /// <example>
    /// Example :<br />
    ///     OpenUrl("abc.de");
    /// </example>
    /// </summary>
    /// <param name="website">Website you want to open (e.g. "http://google.de) you want to open.</param>
    /// <returns>
    /// Returns Boolean whether the opening successfully was  or has thrown an error.</returns>
    bool OpenUrl(string website);
}
