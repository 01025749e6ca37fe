/*
 * Wraps a log4net-based backend behind the ICytaLin interface and can also expose it as a
 * Microsoft.Extensions.Logging ILogger. The Log constructor creates the Log4Net backend and starts
 * it. Depending on the options callback, it then writes a block of system and application details.
 * Its level methods forward to the backend and swallow backend exceptions unless a debugger is
 * attached. MicrosoftLoggerAdapter maps ILogger levels and event ids onto the same backend. Under
 * a static lock, it sets the backend's CallingType to a type found on the stack so log4net reports
 * the application method as the caller, then restores typeof(Log).
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using AlbeLix.Helpers;
using AlbeLix.Models;
using CytaLin.Commons.Enumerations;
using CytaLin.Commons.Interfaces;
using CytaLin.Logger;
using CytaLin.Models;

using Microsoft.Extensions.Logging;

namespace CytaLin
{
    public sealed class Log : ICytaLin
    {
        public const string DEFAULT_LOGGER_NAME = "Log4Net";
        
        private readonly IAbLogger _logger;
        private readonly AppInformation _appInformation;
        private readonly string _loggerName;
        /// <summary>
        /// Used only to set the level filter of adapters created by AsMicrosoftLogger; the backend
        /// keeps its own copy of the level.
        /// </summary>
        private readonly CytaLinLevel _currentLogLevel;
        
        public bool IsInitialized => _logger?.IsInitialized ?? false;
        public string Target => _logger?.Target ?? string.Empty;
        public bool IsUnlocked => _logger?.IsUnlocked ?? false;
        public CytaLinStatus Status => _logger?.Status ?? CytaLinStatus.Uninitialized;

        /// <summary>
        /// Throws ArgumentException when appInformation and target are both null, because the
        /// backend needs one of them to place the log file. Startup can also throw, for example
        /// DirectoryNotFoundException when no target is given and the application data folder does
        /// not exist.
        /// </summary>
        public Log(
            AppInformation appInformation,
            string torteTroVersion,
            CytaLinLevel cytaLinLevel = CytaLinLevel.Info,
            object target = null,
            int bufferedLogItemsCount = 50,
            int maximumTargetCount = -1,
            int maximumTargetSize = -1,
            string loggerName = DEFAULT_LOGGER_NAME,
            Action<LogInitializationOptions> configureInitOptions = null)
        {
            _logger = new Logger.Log4Net();
            // The backend passes this type to log4net as the stack boundary, so %class.%method in
            // each line names the code that called Log rather than Log itself.
            _logger.CallingType =  typeof(Log);
            _currentLogLevel = cytaLinLevel;

            if (appInformation == null && target == null)
                throw new ArgumentException("Either _appInformation or target must be set to a value.");

            _appInformation = appInformation;
            _loggerName = loggerName;
            
            // LogInitializationOptions
            var initOptions = new LogInitializationOptions();
            // The callback runs before Startup, so it can turn off the startup blocks or add keys
            // to ExcludedAdditionalParameters before any line is written.
            configureInitOptions?.Invoke(initOptions);
            
            // Startup must come before the information blocks below. Until then the backend's
            // status is Uninitialized, and its level methods throw exceptions that the wrappers
            // here would swallow.
            _logger.Startup(appInformation, cytaLinLevel, target, bufferedLogItemsCount, maximumTargetCount, maximumTargetSize, _loggerName);
            
            if (initOptions.LogSystemInformation)
                LogSystemInformation();
            
            if (initOptions.LogAppInformation)
                LogAppInformation(torteTroVersion, initOptions.ExcludedAdditionalParameters);
        }

        public Task Flush()
        {
            return _logger.Flush();
        }

        public void Shutdown()
        {            
            // Logged before the flush so that this line itself reaches the file.
            Info($"Shutting down logger '{_loggerName}'");
            
            try
            {
                // Flush is awaited on a pool thread for at most 5 seconds; its failures are
                // swallowed.
                Task.Run(async () =>
                {
                    await Flush();
                }).Wait(5000);
            }
            catch
            {
                // ignored
            }
            
            // Runs even when the flush timed out; closing the file appender drains its queue
            // first, so queued events are still written.
            _logger.Shutdown();
        }

        public void Unlock()
        {
            _logger.Unlock();
        }

        public void Lock()
        {
            _logger.Lock();
        }

        /// <summary>
        /// Every level wrapper below follows this pattern. Any exception from the backend, such as
        /// InvalidOperationException when it is not started, is dropped so a logging failure does
        /// not reach the caller. While a debugger is attached it is rethrown instead.
        /// </summary>
        public void Debug(object message)
        {
            try
            {
                _logger.Debug(message);
            }
            catch
            {
                if(Debugger.IsAttached)
                    throw;
            }
        }

        public void Debug(object message, Exception exception)
        {
            try
            {
                _logger.Debug(message, exception);
            }
            catch
            {
                if(Debugger.IsAttached)
                    throw;
            }
        }

        /// <summary>
        /// The backend invokes the factory only when Debug passes its level check, so the text is
        /// not built otherwise.
        /// </summary>
        public void Debug(Func<object> message, Exception exception = null)
        {
            try
            {
                _logger.Debug(message, exception);
            }
            catch
            {
                if(Debugger.IsAttached)
                    throw;
            }
        }

        public void Info(object message)
        {
            try
            {
                _logger.Info(message);
            }
            catch
            {
                if(Debugger.IsAttached)
                    throw;
            }
        }

        public void Info(object message, Exception exception)
        {
            try
            {
                _logger.Info(message, exception);
            }
            catch
            {
                if(Debugger.IsAttached)
                    throw;
            }
        }
        

        public void Warn(object message)
        {
            try
            {
                _logger.Warn(message);
            }
            catch
            {
                if(Debugger.IsAttached)
                    throw;
            }
        }

        public void Warn(object message, Exception exception)
        {
            try
            {
                _logger.Warn(message, exception);
            }
            catch
            {
                if(Debugger.IsAttached)
                    throw;
            }
        }

        public void Error(object message)
        {
            try
            {
                _logger.Error(message);
            }
            catch
            {
                if(Debugger.IsAttached)
                    throw;
            }
        }

        public void Error(object message, Exception exception)
        {
            try
            {
                _logger.Error(message, exception);
            }
            catch
            {
                if(Debugger.IsAttached)
                    throw;
            }
        }

        public void Fatal(object message)
        {
            try
            {
                _logger.Fatal(message);
            }
            catch
            {
                if(Debugger.IsAttached)
                    throw;
            }
        }

        public void Fatal(object message, Exception exception)
        {
            try
            {
                _logger.Fatal(message, exception);
            }
            catch
            {
                if(Debugger.IsAttached)
                    throw;
            }
        }
        
        private void LogSystemInformation()
        {
            try
            {
                // Separate try so that a failing user lookup still leaves the bitness, runtime and
                // OS lines logged.
                try
                {
                    Info($"Logged-In User: {UserHelper.GetLoggedInUserName(false)}");
                    Info($"Context-User: {UserHelper.GetUserName(false)}");
                }
                catch (Exception e)
                {
                    Error("Error while fetching User Information", e);
                }

                Info($"Environment.Is64BitOperatingSystem: {(Environment.Is64BitOperatingSystem ? "True" : "False")}");
                Info($"Environment.Is64BitProcess: {(Environment.Is64BitProcess ? "True" : "False")}");
                Info($".NET Runtime: {Environment.Version}");
                Info($"OS: {WindowsVersionHelper.VersionString}");
            }
            catch (Exception e)
            {
                try { Error("Error logging system information.", e); }
                catch
                {
                    if (Debugger.IsAttached)
                        throw;
                }
            }
        }

        /// <summary>
        /// The version line is written even when only a file target was given and _appInformation
        /// is null.
        /// </summary>
        private void LogAppInformation(string torteTroVersion, ISet<string> excludedAdditionalParameters)
        {
            if (!string.IsNullOrWhiteSpace(torteTroVersion))
                Info($"TorteTro-Version: {torteTroVersion}");
            
            if (_appInformation == null)
                return;
            
            try
            {
                // The sequence is produced lazily, so reflection errors are raised during the
                // foreach and are caught by this try.
                var infos = GetPropertyInfos(_appInformation);
                foreach(string info in infos)
                    Info(info);

                if (_appInformation.AdditionalParameters != null)
                {
                    // The set comes from LogInitializationOptions, which creates it empty, so by
                    // default every entry is logged; keys are matched exactly and
                    // case-sensitively.
                    foreach(var kvp in _appInformation.AdditionalParameters.Where(p => !excludedAdditionalParameters.Contains(p.Key)))
                        Info($"AppInformation.AdditionalParameters.{kvp.Key}: {kvp.Value}");
                }
                
                Info($"Process Name: {Process.GetCurrentProcess().ProcessName.Trim()}");
                Info($"Current Working Directory: {Directory.GetCurrentDirectory()}");
                Info($"App Directory: {ApplicationPathHelper.GetApplicationPath()}");
                // GetCommandLineArgs returns the program path first, so it is skipped; a start
                // with arguments -v and x gives "Command-line arguments: -v, x".
                Info($"Command-line arguments: {string.Join(", ", Environment.GetCommandLineArgs().Skip(1).ToArray())}");
            }
            catch (Exception e)
            {
                try { Error("Error logging AppInformation", e); }
                catch
                {
                    if (Debugger.IsAttached)
                        throw;
                }
            }
        }

        /// <summary>
        /// Flattens an object's public instance properties into "Type.Property: value" lines. A
        /// property whose type is declared outside the core library and whose value is not null is
        /// descended into, with the current type's name as parent. For example, an object of type
        /// Outer whose property holds an object of type Inner with Id 7 yields "Outer.Inner.Id: 7".
        /// Only the immediate parent's type name is prefixed, so deeper levels do not show the full
        /// path.
        /// </summary>
        IEnumerable<string> GetPropertyInfos(Object o, string parent = null)
        {
            Type t = o.GetType();
            var props = t.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);

            foreach (System.Reflection.PropertyInfo prp in props)
            {
                // A null value of such a property is not descended into; it is printed as an
                // empty value below.
                if ((prp.PropertyType.Assembly != typeof(object).Assembly) && prp.GetValue(o, null) != null)
                {
                    foreach (string info in GetPropertyInfos(prp.GetValue(o, null), t.Name))
                        yield return info;
                }
                else
                {
                    // Dictionary<string,string> properties reach this branch because that type
                    // lives in the core library. The test compares only the generic name and
                    // namespace, so any two-argument Dictionary from System.Collections.Generic is
                    // skipped and produces no line.
                    if (prp.PropertyType.Name.Equals(typeof(System.Collections.Generic.Dictionary<string, string>).Name) &&
                        prp.PropertyType.Namespace.Equals(typeof(System.Collections.Generic.Dictionary<string, string>).Namespace))
                    {
                        continue;
                    }

                    var value = prp.GetValue(o, null);
                    // A null value prints as nothing after the colon.
                    var stringValue = value != null ? value.ToString() : "";

                    var info = $"{t.Name}.{prp.Name}: {stringValue}";
                    if (string.IsNullOrWhiteSpace(parent))
                        yield return info;
                    else
                        yield return parent + "." + info;
                }
            }
        }

        public List<string> FetchBufferedLogItems()
        {
            return _logger.FetchBufferedLogItems();
        }

        /// <summary>
        /// Each call creates a new adapter that shares the backend but fixes its level filter from
        /// the level given to the constructor.
        /// </summary>
        public ILogger AsMicrosoftLogger()
        {
            return new MicrosoftLoggerAdapter(_logger, _currentLogLevel);
        }
    }

    public static class LogExtensions
    {
        /// <summary>
        /// Returns null for any ICytaLin that is not this Log class.
        /// </summary>
        public static ILogger AsMicrosoftLogger(this ICytaLin cytaLin)
        {
            if (cytaLin is Log log)
                return log.AsMicrosoftLogger();

            return null;
        }
        
        /// <summary>
        /// The factory runs only when Debug is enabled, and a null factory logs nothing; the
        /// resulting string is passed to the framework's LogDebug as its message template.
        /// </summary>
        public static void LogDebug(this ILogger logger, Func<string> messageFunc)
        {
            if (logger.IsEnabled(LogLevel.Debug))
            {
                if (messageFunc != null)
                {
                    logger.LogDebug(messageFunc());
                }
            }
        }

        public static void LogDebug(this ILogger logger, Exception exception, Func<string> messageFunc)
        {
            if (logger.IsEnabled(LogLevel.Debug))
            {
                if (messageFunc != null)
                {
                    logger.LogDebug(exception, messageFunc());
                }
            }
        }
    }

    internal sealed class MicrosoftLoggerAdapter : ILogger
    {
        private readonly IAbLogger _logger;
        private readonly LogLevel _currentLogLevel;
        /// <summary>
        /// Static, so the CallingType swap is serialized across every adapter instance.
        /// </summary>
        private static readonly object _callingTypeLock = new();
        /// <summary>
        /// nameof(CytaLin) yields "CytaLin", so frames from this library and from the logging
        /// framework both count as part of the logging path.
        /// </summary>
        private static readonly string[] _skippedNamespaces = [ "Microsoft.Extensions.Logging", nameof (CytaLin) ];
        
        public MicrosoftLoggerAdapter(IAbLogger logger, CytaLinLevel currentLogLevel)
        {
            _logger = logger;
            _currentLogLevel = MapAbToMsLogLevel(currentLogLevel);
        }

        /// <summary>
        /// The finally block restores typeof(Log) even if the backend throws, so Log's own level
        /// methods keep their own type as the boundary.
        /// </summary>
        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            lock (_callingTypeLock)
            {
                _logger.CallingType = GetBoundaryType();
                
                try
                {
                    // Falls back from the formatter to state.ToString() and then to an empty
                    // string, so a null formatter with null state still logs a blank message.
                    var message = formatter?.Invoke(state, exception) ?? state?.ToString() ?? string.Empty;
                    // Id 5 with Name "Start" gives "[5_Start] text". Id 0 with a null or empty
                    // name adds no prefix, while Id 0 with a name still gives "[0_Name] text".
                    if (eventId.Id != 0 || !string.IsNullOrEmpty(eventId.Name))
                    {
                        message = $"[{eventId.Id}_{eventId.Name}] {message}";
                    }

                    switch (logLevel)
                    {
                        // Trace has no backend counterpart and is written at Debug; LogLevel.None
                        // writes nothing.
                        case LogLevel.Trace:
                        case LogLevel.Debug:
                            _logger.Debug(message, exception);
                            break;
                        case LogLevel.Information:
                            _logger.Info(message, exception);
                            break;
                        case LogLevel.Warning:
                            _logger.Warn(message, exception);
                            break;
                        case LogLevel.Error:
                            _logger.Error(message, exception);
                            break;
                        case LogLevel.Critical:
                            _logger.Fatal(message, exception);
                            break;
                        case LogLevel.None:
                            break;
                    }
                }
                finally
                {
                    _logger.CallingType = typeof(Log);
                }
            }
        }

        /// <summary>
        /// Relies on LogLevel's ordering from Trace up to None. With a configured Information
        /// level, Debug is disabled and Warning is enabled. Off maps to None, so only LogLevel.None
        /// passes, and Log discards that level.
        /// </summary>
        public bool IsEnabled(LogLevel logLevel)
        {
            return _currentLogLevel <= logLevel;
        }

        /// <summary>
        /// Scopes are not supported; the same no-op instance is returned for every state.
        /// </summary>
        public IDisposable BeginScope<TState>(TState state)
        {
            return NullScope.Instance;
        }
        
        /// <summary>
        /// Called from the constructor, so an unmapped CytaLinLevel value fails when the adapter is
        /// created rather than at the first log call.
        /// </summary>
        private static LogLevel MapAbToMsLogLevel(CytaLinLevel logLevel) => logLevel switch
        {
            CytaLinLevel.All => LogLevel.Trace,
            CytaLinLevel.Debug => LogLevel.Debug,
            CytaLinLevel.Info => LogLevel.Information,
            CytaLinLevel.Warn => LogLevel.Warning,
            CytaLinLevel.Error => LogLevel.Error,
            CytaLinLevel.Fatal => LogLevel.Critical,
            CytaLinLevel.Off => LogLevel.None,
            _ => throw new NotSupportedException($"CytaLinLevel {logLevel} is not supported!")
        };
        
        private sealed class NullScope : IDisposable
        {
            private static readonly Lazy<NullScope> _lazyInstance = new(() => new NullScope());
            public static NullScope Instance => _lazyInstance.Value;
            public void Dispose()
            {
                // ignored
            }
        }
        
        /// <summary>
        /// Walks up the stack while frames belong to Microsoft.Extensions.Logging or CytaLin (or
        /// sub-namespaces) and returns the last such type before the first outside frame, e.g. the
        /// logging extension type rather than the application class.
        /// </summary>
        private static Type GetBoundaryType()
        {
            var callingType = typeof(Log);
            
            // Skipping one frame drops GetBoundaryType itself; the next frames are the adapter's
            // Log method and the framework methods that led to it.
            var stackTrace = new StackTrace(1, false);
            foreach (var stackFrame in stackTrace.GetFrames())
            {
                var declaringType = stackFrame.GetMethod()?.DeclaringType;
                if (declaringType is null)
                {
                    continue;
                }

                // A namespace matches exactly or as a prefix followed by a dot, so
                // "CytaLin.Logger" matches but "CytaLinX" does not.
                if (_skippedNamespaces.Any(ns => declaringType?.Namespace == ns || declaringType?.Namespace?.StartsWith(ns + ".") == true))
                {
                    callingType = declaringType;
                }
                else
                {
                    return callingType;
                }
            }

            // Reached when every frame is inside the skipped namespaces or has no declaring type.
            return typeof(Log);
        }
    }
}
