using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using CytaLin.Commons.Enumerations;

namespace CytaLin.Commons.Interfaces
{
    /// <summary>
    /// The logging facade every part writes to.
    /// </summary>
    public interface ICytaLin
    {
        bool IsInitialized { get; }
        string Target { get; }
        bool IsUnlocked { get; }
        CytaLinStatus Status { get; }

        Task Flush();
        void Shutdown();
        void Unlock();
        void Lock();
        List<string> FetchBufferedLogItems();

        void Debug(object message);
        void Debug(object message, Exception exception);
        void Debug(Func<object> message, Exception exception = null);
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
