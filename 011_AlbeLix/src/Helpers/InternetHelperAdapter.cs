using System;
using System.Collections.Immutable;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using AlbeLix.Extensions.System;
using AlbeLix.Interfaces;
using CytaLin.Commons.Interfaces;

namespace AlbeLix.Helpers;

/// <summary>
/// Configuration options for controlling the behavior of online status checks.
/// </summary>
/// <remarks>
/// If <see cref="ClassifyCheckResultCallback"/> is <c>null</c>, the default classification logic will be applied.
/// </remarks>
public sealed class OnlineCheckConfiguration
{
    /// <summary>
    /// Gets or sets the timeout in milliseconds for online check requests.
    /// Only used if no HttpClient is injected externally.
    /// </summary>
    public int TimeoutMilliseconds { get; set; } = 15000;

    /// <summary>
    /// Gets or sets the primary URL to perform online status checks against. Should point to a reliable, fast-responding website API.
    /// The URL is expected to provide a simple plain text answer so that the content does not need to be analyzed.
    /// Leave <c>null</c> to prevent checking this URL. Then at least <see cref="SecondaryTestUrl"/> has to be provided.
    /// </summary>
    public string PrimaryTestUrl { get; set; } = default;

    /// <summary>
    /// Gets or sets the secondary URL to perform online status checks against. Should point to a fast-responding website API.
    /// The URL is expected to provide a simple plain text answer so that the content does not need to be analyzed.
    /// Leave <c>null</c> to prevent checking this URL. Then at least <see cref="PrimaryTestUrl"/> has to be provided.
    /// </summary>
    public string SecondaryTestUrl { get; set; } = RemoteHostSetting.Resolve("https://status.example/IsOnline.txt");

    /// <summary>
    /// Gets or sets the tertiary URL to perform online status checks against. Should point to a fast-responding website API.
    /// The URL is expected to just produce a result without the need to analyze the content.
    /// Since Windows 10 every PC/laptop runs a "connecttest" service which provides this URL.
    /// Leave <c>null</c> to prevent checking this URL.
    /// </summary>
    public string TertiaryTestUrl { get; set; } = RemoteHostSetting.Resolve("http://www.msftconnecttest.com/connecttest.txt");

    /// <summary>
    /// Gets or sets a set of socket error codes that indicate a global network failure.
    /// </summary>
    public IImmutableSet<SocketError> NetworkFailureSocketErrors { get; set; } = ImmutableHashSet.Create(
                                                                                                          SocketError.NetworkDown,
                                                                                                          SocketError.NetworkUnreachable,
                                                                                                          SocketError.SystemNotReady,
                                                                                                          SocketError.Disconnecting, 
                                                                                                          SocketError.NoRecovery, 
                                                                                                          SocketError.Shutdown,
                                                                                                          SocketError.NotInitialized);

    /// <summary>
    /// Callback to classify the result of an individual check.
    /// </summary>
    /// <remarks>
    /// Can override the default logic of <see cref="InternetHelperAdapter.DefaultClassifyCheckResult"/>.
    /// <code>
    /// Func&lt;Result&lt;HttpResponseMessage, Exception>, bool, OnlineStatus> classify
    /// </code>
    /// </remarks>
    public delegate OnlineStatus ClassifyCheckResultDelegate( Result<HttpResponseMessage, Exception> checkResult, 
                                                              ref bool handled );

    /// <summary>
    /// Gets or sets the callback to classify the result of an individual check.
    /// If <c>null</c>, the default logic will be applied, as stated in "Remarks" section.
    /// </summary>
    /// <remarks>
    /// <para>
    /// If set, it can override the default logic of <see cref="InternetHelperAdapter.DefaultClassifyCheckResult"/>.
    /// </para>
    /// <para>
    /// If this is set, the results it returns must meet the following criteria:
    /// <list type="number">
    ///   <item>The <see cref="OnlineStatus.Online"/> flag must not be combined with any other flags.</item>
    ///   <item>The <see cref="OnlineStatus.NetworkUnavailable"/> flag may not be combined with any other flags.</item>
    /// </list>
    /// Failure to meet these
    /// criteria results in an <see cref="InvalidOperationException"/>. If an <see cref="InternetHelperAdapter"/> object
    /// encounters such results, it will throw an <see cref="InvalidOperationException"/> which may surface via
    /// <see cref="InternetHelperAdapter.IsOnline"/> or <see cref="InternetHelperAdapter.CheckNetworkStatus"/>, etc.
    /// </para>
    /// </remarks>
    public ClassifyCheckResultDelegate ClassifyCheckResultCallback { get; set; } = default;
}

/// <summary>
/// Provides asynchronous and synchronous methods for checking online status and opening websites.
/// </summary>
/// <remarks>Use this adapter to determine network connectivity and to open URLs in a default browser across
/// different platforms. The methods are designed for scenarios where network availability needs to be verified before
/// performing actions that require internet access, such as opening external links or checking service
/// reachability.</remarks>
public sealed class InternetHelperAdapter : IInternetHelper, IDisposable
{
    private readonly ICytaLin _log;
    private readonly OnlineCheckConfiguration _config;
    private readonly HttpClient _httpClient;
    private readonly bool _ownsHttpClient;

    public InternetHelperAdapter( ICytaLin log, OnlineCheckConfiguration config = null, HttpClient httpClient = null )
    {
        // Validation runs on the caller's config before the default is substituted; the timeout
        // range is checked only when the client is created here.
        ValidateConfig( config, usesDefaultHttpClient: httpClient == null );
        _config = config ?? new OnlineCheckConfiguration();
        _log = log;

        // TimeoutMilliseconds applies only to a client created here; an injected client keeps its
        // own timeout.
        _httpClient = httpClient ?? new HttpClient { Timeout = TimeSpan.FromMilliseconds( _config.TimeoutMilliseconds ) };
        // Only a client created here is disposed by this adapter; an injected client stays owned
        // by the caller.
        _ownsHttpClient = httpClient == null;
    }

    /// <inheritdoc cref="IInternetHelper.OpenUrl"/>
    public bool OpenUrl( string website ) => InternetHelper.OpenUrl( website );


    /// <summary>
    /// Asynchronously determines whether the application has internet connectivity.
    /// </summary>
    /// <remarks>
    /// This method is useful for scenarios such as Dependency Injection or when only basic online status
    /// information is needed without detailed status classification.
    /// </remarks>
    /// <returns>A task that represents the asynchronous operation. The task result is <see langword="true"/> if the application
    /// is online; otherwise, <see langword="false"/>.</returns>
    public async Task<bool> IsOnline()
    {
        // For simple online / offline detection, the network status does not matter.
        var status = await InternalCheckUrl( string.IsNullOrWhiteSpace( _config.PrimaryTestUrl ) ? _config.SecondaryTestUrl : _config.PrimaryTestUrl );
        // Only one URL is checked: the primary one or, if that is null or blank, the secondary one.
        return status.HasFlag( OnlineStatus.Online );
    }

    /// <summary>
    /// Asynchronously determines whether the application has network connectivity. This does not guarantee whether the
    /// services the caller wants to use are necessarily available.
    /// </summary>
    /// <remarks>This method is useful for scenarios where the availability of the client's own accesss to the internet needs
    /// to be confirmed before performing network-dependent operations.</remarks>
    /// <returns>An OnlineStatus enumeration value indicating the result of the network availability check.</returns>
    /// <param name="checkDefaultUrls">
    /// If <c>false</c>, the default URLs specified in the configuration are not checked. Instead, only the URLs supplied in
    /// "urls" will be checked.
    /// </param>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the network status check, if needed.</param>
    /// <param name="urls">
    /// Optional additional URLs to check in addition to any configured default URLs. Can be used to overwrite default URLs
    /// in the configuration if <paramref name="checkDefaultUrls"/> is <c>false</c>.
    /// </param>
    public async Task<OnlineStatus> CheckNetworkStatus( bool checkDefaultUrls = true, CancellationToken? cancellationToken = default, params string[] urls )
    {
        // stopAfterFirstOnline returns Online as soon as one URL answers, so the result reflects
        // the client's connectivity rather than each service.
        var status = await InternalCheckOnlineStatus( stopAfterFirstOnline: true, 
                                                      checkDefaultUrls: checkDefaultUrls,
                                                      cancellationToken: cancellationToken,
                                                      urls: urls );

        // Any failure result without Online is marked NetworkUnavailable; None, meaning no valid
        // URL was checked, stays None.
        if( status != OnlineStatus.None && !status.HasFlag( OnlineStatus.Online ) )
            status |= OnlineStatus.NetworkUnavailable;

        return status.Sanitize();
    }

    /// <summary>
    /// Asynchronously checks the online status of a service and returns an enumeration value indicating its current state.
    /// </summary>
    /// <remarks>
    /// Use this method to determine service availability before performing operations that require an active
    /// connection. The returned value is useful for implementing fallback logic or displaying appropriate status messages
    /// to users.
    /// </remarks>
    /// <returns>An OnlineStatus enumeration value describing the service's online state. Returns OnlineStatus.Online if the
    /// service is available.</returns>
    /// <param name="checkDefaultUrls">
    /// If <c>false</c>, the default URLs specified in the configuration are not checked. Instead, only the URLs supplied in
    /// "urls" will be checked. 
    /// </param>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the online status check. If the token is cancelled, the method
    /// may return an indeterminate status.</param>
    /// <param name="urls">
    /// Optional additional URLs to check in addition to any configured default URLs. Can be used to overwrite default URLs
    /// in the configuration if <paramref name="checkDefaultUrls"/> is <c>false</c>.
    /// </param>
    public async Task<OnlineStatus> CheckServiceStatus( bool checkDefaultUrls = true, CancellationToken? cancellationToken = default, params string[] urls )
    {
        // All URLs are checked so that failures from every service are collected into the combined
        // flags.
        var status = await InternalCheckOnlineStatus( stopAfterFirstOnline: false,
                                                      checkDefaultUrls: checkDefaultUrls,
                                                      cancellationToken: cancellationToken,
                                                      urls: urls );

        // For service checks, the Online flag is not meaningful.
        if( status.HasAnyFlagExcept( OnlineStatus.Online ) )
        {
            // Online is removed only when some failure flag is present; if every URL succeeded,
            // Online stays as the sole result.
            status = status.RemoveFlag( OnlineStatus.Online );
        }

        return status.Sanitize();
    }

    private async Task<OnlineStatus> InternalCheckOnlineStatus( bool stopAfterFirstOnline,
                                                                bool checkDefaultUrls,
                                                                CancellationToken? cancellationToken, 
                                                                params string[] urls )
    {
        // Explicit URLs come first, so with default checks enabled a caller's URL is tried before
        // the configured ones.
        var toCheck = urls ?? Enumerable.Empty<string>();

        // Combine with defaults
        if( checkDefaultUrls )
        {
            toCheck = toCheck.Concat( new[]
                                      {
                                          _config.PrimaryTestUrl,
                                          _config.SecondaryTestUrl,
                                          _config.TertiaryTestUrl
                                      } );
        }

        var finalResult = OnlineStatus.None;

        // Blank entries, including null config URLs, are dropped; trimming happens before Distinct
        // so " a" and "a" are checked once.
        foreach( var rawUrl in toCheck
                              .Where( u => !string.IsNullOrWhiteSpace( u ) )
                              .Select( u => u.Trim() )
                              .Distinct() )
        {
            // Only absolute http or https URLs are requested; others are logged and skipped, and
            // do not change the result.
            if( !IsValidUrl( rawUrl ) )
            {
                _log?.Warn( $"Skipping invalid URL for online status check: {rawUrl}" );
                continue;
            }

            var status = await InternalCheckUrl( rawUrl, cancellationToken );
            // Flags from every checked URL are OR-ed together, so a later success does not erase
            // an earlier failure flag.
            finalResult |= status;

            if( status.HasFlag( OnlineStatus.Online ) )
            {
                if( stopAfterFirstOnline )
                {
                    // Returning plain Online here discards failure flags collected from earlier
                    // URLs.
                    return OnlineStatus.Online;
                }
            }
            else
            {
                // When we get here, the URL is not pointing to an Online status.
                // If a global network failure is among the returned status flags,
                // continuing with additional checks is pointless. Abort the check.
                if( finalResult.HasFlag( OnlineStatus.NetworkUnavailable ) )
                {
                    break;
                }

                // On the other hand, if the caller has requested cancellation...
                if( cancellationToken is { IsCancellationRequested: true } )
                {
                    _log?.Info( "Online status check was cancelled." );
                    // Cancellation is checked only after a non-Online result; a token already
                    // cancelled shows up first as the failure from GetAsync.
                    finalResult |= OnlineStatus.CheckCanceled;
                    break;
                }

                // Assume result is a problem with this URL or the underlying service
                // and move on to check the next one, if any.
            }
        }

        return finalResult;
    }

    private async Task<OnlineStatus> InternalCheckUrl( string url, CancellationToken? cancellationToken = default )
    {
        HttpResponseMessage response = null;

        var status = OnlineStatus.None;

        try
        {
            Result<HttpResponseMessage, Exception> result;

            try
            {
                // A null token means no cancellation; only the HttpClient timeout can then end the
                // request.
                var token = cancellationToken ?? CancellationToken.None;
                response = await _httpClient.GetAsync( url, token );

                // Both the response and any exception are wrapped in a Result, so the classifier
                // sees either outcome in the same form.
                result = response.ToResult<HttpResponseMessage, Exception>();
            }
            catch( Exception ex )
            {
                // Any exception, including cancellation and timeout, becomes an Error result here
                // rather than propagating.
                if( ex is OperationCanceledException && cancellationToken is { IsCancellationRequested: true } )
                    ex = new OperationCanceledException( ex.Message, ex, cancellationToken.Value );
                result = ex.ToResult<HttpResponseMessage, Exception>();
            }

            var handled = false;

            if( _config.ClassifyCheckResultCallback != null )
            {
                // The callback's result is validated before it is used, so a forbidden flag
                // combination throws out of the check instead of being merged.
                status = _config.ClassifyCheckResultCallback( result, ref handled );
                ValidateCallbackResult( status, handled );

                // Online and NetworkUnavailable are final, as the validation forbids combining
                // them; any other result may be combined with the default classification below.
                if( handled || status == OnlineStatus.Online || status == OnlineStatus.NetworkUnavailable )
                {
                    // Caller indicated the result was handled, so skip default logic. 
                    // "or" We got an Online hit, which is the best possible result -- stop. OR
                    // switched to "NetworkUnavailable" which is also the worst case result -- no need to check further.
                    return status;
                }
            }

            // Do not "else" here as there is still the chance that the callback
            // returned a value that is not one of the two above that can be returned for sure,
            // in this case, we may or may not "or" something with default logic.
            status |= DefaultClassifyCheckResult( url, result );
        }
        finally
        {
            // The response is disposed here, so neither the callback nor the default classifier
            // may keep it past this call.
            response?.Dispose();
        }

        return status;
    }

    private static void ValidateCallbackResult( OnlineStatus status, bool handled )
    {
        // If the callback indicated that the result was handled, then we should also
        // have gotten an actual status. Throw an exception to notify users of this implementation.
        if( handled && status == OnlineStatus.None )
        {
            // handled with None would leave the URL without any status, so it is rejected.
            throw new InvalidOperationException(
                                                $"The callback indicated the result was handled but returned no actual status." );
        }

        // The Online flag cannot be combined with any other failure cause.
        if( status.HasFlag( OnlineStatus.Online ) && status.HasAnyFlagExcept( OnlineStatus.Online ) )
        {
            throw new InvalidOperationException(
                                                $"Invalid {nameof(OnlineStatus)} returned from {nameof(OnlineCheckConfiguration.ClassifyCheckResultCallback)}: {status}. " +
                                                $"The {nameof(OnlineStatus.Online)} flag cannot be combined with any other flags." );
        }

        // The NetworkUnavailable flag cannot be combined with any other flags.
        if( status.HasFlag( OnlineStatus.NetworkUnavailable ) &&
            status.HasAnyFlagExcept( OnlineStatus.NetworkUnavailable ) )
        {
            throw new InvalidOperationException(
                                                $"Invalid {nameof(OnlineStatus)} returned from {nameof(OnlineCheckConfiguration.ClassifyCheckResultCallback)}: {status}. " +
                                                $"The {nameof(OnlineStatus.NetworkUnavailable)} flag cannot be combined with any other flags. " +
                                                $"Please return {nameof(OnlineStatus.NetworkUnavailable)} alone " +
                                                "if a global network failure is detected, or use other flags " +
                                                $"without {nameof(OnlineStatus.NetworkUnavailable)} if it is not." );
        }
    }

    /// <summary>
    /// Success means an HTTP response arrived, even with an error status; only exceptions can lead
    /// to NetworkUnavailable.
    /// </summary>
    private OnlineStatus DefaultClassifyCheckResult( string url, Result<HttpResponseMessage, Exception> result )
    {
        return result.Match(
                            onSuccess: response =>
                                       {
                                           // Connectivity to URL was established.
                                           // The response might still be an error (e.g. 404, 500), but that indicates
                                           // a problem with the URL / service, not with the overall network.
                                           if( response.IsSuccessStatusCode )
                                           {
                                               return OnlineStatus.Online;
                                           }

                                           // SUCCESS: HTTP 503 (Service Unavailable),
                                           // probably "Too many requests" or similar
                                           if( response.StatusCode == HttpStatusCode.ServiceUnavailable )
                                           {
                                               _log?.Warn(
                                                          $"Server reported Service Unavailable when accessing {url} : {response.ReasonPhrase}" );
                                               return OnlineStatus.ServiceUnavailable;
                                           }

                                           // Requested URL not available.
                                           // FAILURE: Any other result, such as 500 (Internal Server Error) etc. does not indicate a network issue, but a Server/Endpoint issue.
                                           return OnlineStatus.ServerError;
                                       },
                            onError: ex =>
                                     {
                                         // Check for cancellation, which is not an error condition.
                                         // TaskCanceledException is derived from OperationCanceledException.
                                         if( ex is TaskCanceledException tce )
                                         {
                                             // HttpClient reports its own timeout as
                                             // TaskCanceledException, so this branch catches
                                             // timeouts; caller cancellations arrive as
                                             // OperationCanceledException.
                                             _log?.Warn(
                                                        "Timeout while checking online status for " + url,
                                                        ex );

                                             // Timeouts count against the server, not the network,
                                             // so checking can continue with the next URL.
                                             return OnlineStatus.ServerUnavailable;
                                         }

                                         // User cancelled request.
                                         if( ex is OperationCanceledException )
                                         {
                                             _log?.Info( $"Online status check for {url} was cancelled." );
                                             return OnlineStatus.CheckCanceled;
                                         }

                                         // The innermost exception is examined, because HttpClient
                                         // wraps socket errors in HttpRequestException.
                                         if( ex.GetBaseException() is SocketException se &&
                                             IsGlobalNetworkFailure( se.SocketErrorCode ) )
                                         {
                                             _log?.Warn( $"Network error while checking online status for {url}",
                                                         ex );

                                             // Only socket errors in the configured set end the
                                             // whole check; other socket errors fall through to
                                             // ServerUnavailable.
                                             return OnlineStatus.NetworkUnavailable;
                                         }

                                         // Any HttpRequestException not covered by the above checks also indicates
                                         // a problem with the service, not (necessarily) a network issue.
                                         if( ex is HttpRequestException )
                                         {
                                             _log?.Warn(
                                                        $"HTTP request error while checking online status for {url}",
                                                        ex );

                                             return OnlineStatus.ServerUnavailable;
                                         }

                                         _log?.Warn(
                                                    $"Unexpected error while checking online status for {url}",
                                                    ex );

                                         return OnlineStatus.ServerUnavailable;
                                     } );
    }

    private bool IsGlobalNetworkFailure( SocketError socketErrorCode )
    {
        // An empty or replaced set in the config changes which socket errors stop all further
        // checks.
        return _config.NetworkFailureSocketErrors.Contains( socketErrorCode );
    }

    private static void ValidateConfig( OnlineCheckConfiguration config, bool usesDefaultHttpClient )
    {
        if( config == null )
            return;

        // The range 100 to 60000 ms applies only to a client this adapter creates; with an
        // injected client any value is ignored.
        if( usesDefaultHttpClient && ( config.TimeoutMilliseconds < 100 || config.TimeoutMilliseconds > 60000 ) )
        {
            throw new ArgumentOutOfRangeException( nameof(config), "Timeout must be between 100 and 60.000 milliseconds." );
        }

        // One of primary or secondary must be set, because IsOnline checks only one of those two.
        if( string.IsNullOrWhiteSpace( config.PrimaryTestUrl ) && string.IsNullOrWhiteSpace( config.SecondaryTestUrl ) )
        {
            throw new ArgumentException( $"Either {nameof(OnlineCheckConfiguration.PrimaryTestUrl)} or {nameof(OnlineCheckConfiguration.SecondaryTestUrl)} must be non-null and non-empty.",
                                         nameof(config) );
        }

        ValidateUrl( config.PrimaryTestUrl, nameof(OnlineCheckConfiguration.PrimaryTestUrl) );
        ValidateUrl( config.SecondaryTestUrl, nameof(OnlineCheckConfiguration.SecondaryTestUrl) );
        ValidateUrl( config.TertiaryTestUrl, nameof(OnlineCheckConfiguration.TertiaryTestUrl) );
    }

    private static void ValidateUrl( string url, string propertyName )
    {
        if( string.IsNullOrWhiteSpace( url ) )
            return;

        // The URL is trimmed before validation, matching how it is trimmed before use in the check
        // loop.
        if( !IsValidUrl( url.Trim() ) )
        {
            throw new ArgumentException( $"The URL specified in {propertyName} is not valid: {url}",
                                         propertyName );
        }
    }

    private static bool IsValidUrl( string url )
    {
        // Only http and https pass; ftp, file and relative URLs are rejected.
        return Uri.TryCreate( url, UriKind.Absolute, out var uri ) && ( uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps );
    }

    public void Dispose()
    {
        if( _ownsHttpClient )
        {
            _httpClient?.Dispose();
        }
    }
}
