/*
 * Implements the backend for Log on top of log4net. Startup configures a repository whose root
 * logger feeds three appenders sharing one pattern layout: a trace appender, a size-rolling file
 * appender that writes on a background task, and an in-memory queue of recent lines. Severity
 * filtering happens in the level methods against the configured level, because the root itself
 * admits All. A status field moves from Uninitialized through Starting and Started to ShuttingDown
 * and Off, and decides whether a call logs, returns quietly or throws. Lock and Unlock rebuild the
 * whole setup with a different file locking model and carry the queued lines over.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using AlbeLix.Helpers;

using CytaLin.Commons.Enumerations;
using CytaLin.Commons.Interfaces;
using CytaLin.Models.Logger.Appenders;
using CytaLin.Models.Logger.Helpers;

using log4net;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;

using AppInformation = AlbeLix.Models.AppInformation;

namespace CytaLin.Logger
{
    internal class Log4Net : IAbLogger
    {
        /// <summary>
        /// These defaults stay unless StartupInternal receives a positive maximumTargetSize or
        /// maximumTargetCount; for example, a size of 10 becomes "10MB", while -1 keeps "1MB".
        /// </summary>
        private string _logFileSize = "1MB";
        private int _numberOfBackups = 5;
        private string _conversionPattern;
        private int _bufferedLogItemsCount;

        private ILog _log;
        private string _logFilePath;
        private CytaLinLevel _currentLogLevel;
        private AsyncRollingFileAppender _rollingFileAppender;
        private log4net.Appender.TraceAppender _traceAppender;
        private Log4NetQueueAppender _queueAppender;
        private CytaLinStatus _status;
        private AppInformation _appInformation;
        private log4net.Appender.FileAppender.LockingModelBase _lockingModel;
        private Object _currentTarget;
        private int _maximumTargetCount;
        private int _maximumTargetSize;

        private bool _isUnlocked = false;

        public Type CallingType { get; set; }
        public bool IsUnlocked => _isUnlocked;
        public CytaLinStatus Status => _status;
        /// <summary>
        /// Also true while Starting or ShuttingDown, although log calls are written only in
        /// Started.
        /// </summary>
        public bool IsInitialized => _status != CytaLinStatus.Uninitialized && _status != CytaLinStatus.Off;
        public string Target => _logFilePath;

        public void Startup(
            AppInformation appInformation,
            CytaLinLevel cytaLinLevel = CytaLinLevel.Info,
            object target = null, 
            int bufferedLogItemsCount = 50, 
            int maximumTargetCount = -1, 
            int maximumTargetSize = -1, 
            string loggerName = "Log4Net")
        {
            // A second Startup while Starting, Started or ShuttingDown is ignored and the first
            // configuration stays in effect; only an Uninitialized or Off backend is configured
            // again.
            if (_status != CytaLinStatus.Uninitialized && _status != CytaLinStatus.Off)
                return;

            _isUnlocked = false;
            _status = CytaLinStatus.Starting;

            StartupInternal(appInformation, new log4net.Appender.FileAppender.ExclusiveLock(), 
                cytaLinLevel, target, bufferedLogItemsCount, maximumTargetCount, maximumTargetSize, loggerName);
        }

        /// <summary>
        /// Shared by Startup and Restart. Both callers set the status to Starting first, and it
        /// ends at Started. bufferedItems seeds the new queue appender.
        /// </summary>
        private void StartupInternal(
            AppInformation appInformation, 
            log4net.Appender.FileAppender.LockingModelBase lockingModel, 
            CytaLinLevel cytaLinLevel = CytaLinLevel.Info, 
            object target = null,
            int bufferedLogItemsCount = 50,
            int maximumTargetCount = -1,
            int maximumTargetSize = -1,
            string loggerName = "Log4Net",
            IEnumerable<string> bufferedItems = null)
        {
            _currentLogLevel = cytaLinLevel;
            _bufferedLogItemsCount = bufferedLogItemsCount;
            _appInformation = appInformation;
            _logFileSize = maximumTargetSize > 0 ? $"{maximumTargetSize}MB" : _logFileSize;
            _numberOfBackups = maximumTargetCount > 0 ? maximumTargetCount : _numberOfBackups;
            _lockingModel = lockingModel;
            // The raw values are kept as well, so Restart can pass the same arguments again.
            _maximumTargetCount = maximumTargetCount;
            _maximumTargetSize = maximumTargetSize;
            _currentTarget = target;

            // The target becomes the file path through an as-cast, so only a string target names a
            // file. Without a target, the file is logfile.log in the application's local data
            // folder.
            if (target != null)
                _logFilePath = target as string;
            else
            {
                var abBaseDataPath = ApplicationPathHelper.GetApplicationLocalAppDataPath(appInformation);
                if (!Directory.Exists(abBaseDataPath))
                {
                    // Status returns to Uninitialized before the throw, so a later Startup call is
                    // not blocked by its guard.
                    _status = CytaLinStatus.Uninitialized;
                    throw new DirectoryNotFoundException(abBaseDataPath);
                }
                _logFilePath = Path.Combine(abBaseDataPath, "logfile.log");
            }

            Hierarchy hierarchy;
            // The default name uses log4net's default repository; any other name creates a new
            // one on the first start, and CreateRepository fails if that name already exists;
            // restarts reuse it.
            if (loggerName == Log.DEFAULT_LOGGER_NAME)
            {
                hierarchy = (Hierarchy)LogManager.GetRepository();    
            }
            else
            {
                hierarchy = (Hierarchy)(_log?.Logger.Repository ?? LogManager.CreateRepository(loggerName, typeof(Hierarchy)));
            }
            

            // log4net resolves %class.%method from the stack, using CallingType as the boundary.
            _conversionPattern = "%date  [%-5level] [Thread: %thread] (%class.%method) - %message%newline";

            PatternLayout patternLayout = new PatternLayout();
            patternLayout.ConversionPattern = _conversionPattern;
            patternLayout.ActivateOptions();

            _rollingFileAppender = new AsyncRollingFileAppender();
            _rollingFileAppender.AppendToFile = true;
            _rollingFileAppender.File = _logFilePath;
            _rollingFileAppender.Layout = patternLayout;
            _rollingFileAppender.MaxSizeRollBackups = _numberOfBackups;
            _rollingFileAppender.MaximumFileSize = _logFileSize;
            // Rolls by size only. With StaticLogFileName the active file keeps its name and rolled
            // copies are numbered. PreserveLogFileNameExtension places that number before the .log
            // extension.
            _rollingFileAppender.RollingStyle = log4net.Appender.RollingFileAppender.RollingMode.Size;
            _rollingFileAppender.StaticLogFileName = true;
            _rollingFileAppender.PreserveLogFileNameExtension = true;
            _rollingFileAppender.LockingModel = _lockingModel;
            _rollingFileAppender.ActivateOptions();

            _traceAppender = new log4net.Appender.TraceAppender();
            _traceAppender.Layout = patternLayout;

            _queueAppender = new Log4NetQueueAppender(_bufferedLogItemsCount, bufferedItems);
            _queueAppender.Layout = patternLayout;

            // Shutdown removes every appender from the root, so each restart adds fresh appenders
            // without stacking duplicates.
            hierarchy.Root.AddAppender(_traceAppender);
            hierarchy.Root.AddAppender(_rollingFileAppender);            
            hierarchy.Root.AddAppender(_queueAppender);
            // The root admits every level; the checks in the level methods decide what is written.
            hierarchy.Root.Level = Level.All;

            hierarchy.Configured = true;

            // The logger is named loggerName, which Restart reads back so the same repository
            // branch is chosen again.
            _log = LogManager.GetLogger(hierarchy.Name, loggerName);
            _status = CytaLinStatus.Started;
        }

        public async Task Flush()
        {
            await _rollingFileAppender.Flush();
        }

        public void Shutdown()
        {
            // ShuttingDown makes IsLoggerRunning false, so calls arriving meanwhile return without
            // logging or throwing.
            _status = CytaLinStatus.ShuttingDown;

            Hierarchy hierarchy = (Hierarchy)_log.Logger.Repository;
            // Detached first so no new events reach the appenders that are being closed.
            hierarchy.Root.RemoveAllAppenders();

            if (_rollingFileAppender != null)
            {
                _rollingFileAppender.Close();
                _rollingFileAppender = null;
            }

            if (_queueAppender != null)
            {
                _queueAppender.Close();
                _queueAppender = null;
            }

            // The hierarchy object stays reachable through _log, which StartupInternal reuses for
            // non-default names.
            hierarchy.Shutdown();

            _status = CytaLinStatus.Off;
        }

        public void Unlock() // allow external processes to append
        {
            // MinimalLock opens the file only around each write, whereas ExclusiveLock keeps it
            // open for the appender's lifetime.
            Restart(new log4net.Appender.FileAppender.MinimalLock());
            _isUnlocked = true;
        }

        public void Lock()
        {
            Restart(new log4net.Appender.FileAppender.ExclusiveLock());
            _isUnlocked = false;
        }

        private void Restart(log4net.Appender.FileAppender.LockingModelBase lockingModel)
        {
            // Only a Started backend is restarted; in any other state the call does nothing.
            if(!IsLoggerRunning())
                return;
            
            // The lines buffered before the restart are handed on to the new in-memory buffer.
            var bufferedItems = FetchBufferedLogItems();
            // Closing the file appender releases the file before the new appender opens it with
            // the other locking model.
            Shutdown();
            _lockingModel = lockingModel;
            // StartupInternal does not set Starting itself, and Shutdown has left the status at
            // Off.
            _status = CytaLinStatus.Starting;
            StartupInternal(_appInformation, _lockingModel, _currentLogLevel, _currentTarget, _bufferedLogItemsCount, _maximumTargetCount, _maximumTargetSize, _log.Logger.Name, bufferedItems);
        }

        /// <summary>
        /// Returns a new empty list when no queue appender exists, for example after Shutdown.
        /// </summary>
        public List<string> FetchBufferedLogItems()
        {
            var bufferedMessages = new List<string>();

            if (_queueAppender != null)
            {
                bufferedMessages = _queueAppender.GetBufferedItemsAsStrings();
            }

            return bufferedMessages;
        }

        /// <summary>
        /// Each level method checks the status twice: Off or Uninitialized throws
        /// InvalidOperationException, while Starting or ShuttingDown returns silently, so only
        /// Started writes. The one-argument overloads repeat the checks and delegate with a null
        /// exception.
        /// </summary>
        public void Debug(object message) 
        {
            ThrowExceptionIfNotInitialized();

            if (!IsLoggerRunning())
                return;

            Debug(message, null);
        }
        public void Debug(object message, Exception exception) 
        {
            ThrowExceptionIfNotInitialized();

            if (!IsLoggerRunning())
                return;

            // The configured level's numeric value must not exceed this method's threshold.
            // Thresholds rise with severity, from 2000 here to 6000 for Fatal, so a higher
            // configured level writes fewer severities.
            if(((int)_currentLogLevel) <= 2000)
                _log.Logger.Log(CallingType, Level.Debug, message, exception);
        }
        public void Debug(Func<object> message, Exception exception = null)
        {
            ThrowExceptionIfNotInitialized();

            if (!IsLoggerRunning())
                return;

            // The factory is invoked only after the level check passes; a null factory logs a null
            // message.
            if(((int)_currentLogLevel) <= 2000)
                _log.Logger.Log(CallingType, Level.Debug, message?.Invoke(), exception);
        }

        public void Info(object message) 
        {
            ThrowExceptionIfNotInitialized();

            if (!IsLoggerRunning())
                return;

            Info(message, null);
        }

        public void Info(object message, Exception exception)
        {
            ThrowExceptionIfNotInitialized();

            if (!IsLoggerRunning())
                return;

            if(((int)_currentLogLevel) <= 3000)
                _log.Logger.Log(CallingType, Level.Info, message, exception);  
        }

        public void Warn(object message) 
        {
            ThrowExceptionIfNotInitialized();

            if (!IsLoggerRunning())
                return;

            Warn(message, null);
        }

        public void Warn(object message, Exception exception) 
        {
            ThrowExceptionIfNotInitialized();

            if (!IsLoggerRunning())
                return;

            if(((int)_currentLogLevel) <= 4000)
                _log.Logger.Log(CallingType, Level.Warn, message, exception);   
        }

        public void Error(object message) 
        {
            ThrowExceptionIfNotInitialized();

            if (!IsLoggerRunning())
                return;

            Error(message, null);
        }

        public void Error(object message, Exception exception) 
        {
            ThrowExceptionIfNotInitialized();

            if (!IsLoggerRunning())
                return;

            if(((int)_currentLogLevel) <= 5000)
                _log.Logger.Log(CallingType, Level.Error, message, exception);
        }

        public void Fatal(object message) 
        {
            ThrowExceptionIfNotInitialized();

            if (!IsLoggerRunning())
                return;

            Fatal(message, null);
        }
        public void Fatal(object message, Exception exception) 
        {
            ThrowExceptionIfNotInitialized();

            if (!IsLoggerRunning())
                return;

            if(((int)_currentLogLevel) <= 6000)
                _log.Logger.Log(CallingType, Level.Fatal, message, exception);
        }

        private void ThrowExceptionIfNotInitialized()
        {
            if (_status == CytaLinStatus.Off || _status == CytaLinStatus.Uninitialized)
                throw new InvalidOperationException("Logger is not running.");
        }

        /// <summary>
        /// True only in Started; Starting and ShuttingDown count as not running.
        /// </summary>
        public bool IsLoggerRunning()
        {
            return _status == CytaLinStatus.Started;
        }
    }
}
