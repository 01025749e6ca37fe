/*
 * Declares the logger backend behind Log: a lifecycle of Startup, Flush and Shutdown, a lock state
 * set by Lock and Unlock, access to the buffered log lines, and two overloads per level from Debug
 * to Fatal. Each level takes a message object and can also take an exception. Startup's defaults
 * are Info level, 50 buffered items, -1 for both target limits and the name Log4Net.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using CytaLin.Commons.Enumerations;

using AppInformation = AlbeLix.Models.AppInformation;

namespace CytaLin.Commons.Interfaces
{
    /// <summary>
    /// The backend contract between <see cref="CytaLin.Log"/> and its logger implementation.
    /// </summary>
    internal interface IAbLogger
    {
        Type CallingType { get; set; }
        bool IsInitialized { get; }
        string Target { get; }
        bool IsUnlocked { get; }
        CytaLinStatus Status { get; }

        void Startup(
            AppInformation appInformation,
            CytaLinLevel cytaLinLevel = CytaLinLevel.Info,
            object target = null,
            int bufferedLogItemsCount = 50,
            int maximumTargetCount = -1,
            int maximumTargetSize = -1,
            string loggerName = "Log4Net");

        Task Flush();
        void Shutdown();
        void Unlock();
        void Lock();
        /// <summary>
        /// Returns the buffered lines as a list of strings.
        /// </summary>
        List<string> FetchBufferedLogItems();

        void Debug(object message);
        void Debug(object message, Exception exception);
        void Info(object message);
        void Info(object message, Exception exception);
        void Warn(object message);
        void Warn(object message, Exception exception);
        void Error(object message);
        void Error(object message, Exception exception);
        void Fatal(object message);
        void Fatal(object message, Exception exception);
    }
}
