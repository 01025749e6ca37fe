/*
 * Turns log4net's rolling file appender into a queued writer. Append only filters and enqueues
 * events. A background task started in the constructor dequeues each event and hands it to the
 * base appender, polling every 10 ms while the queue is empty; Enqueue and DeQueue share one lock.
 * Closing waits for an empty queue, sets _onClosing to end the loop, waits up to 10 seconds for
 * the loop's exit signal, and then lets the base close the file.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using log4net.Appender;
using log4net.Core;

namespace CytaLin.Models.Logger.Appenders
{
    internal class AsyncRollingFileAppender : RollingFileAppender
    {
        private readonly object _lockObject = new object();

        private Queue<LoggingEvent> _pendingTasks;
        private readonly ManualResetEvent _manualResetEvent;

        private bool _onClosing;
        private Task _loggingTask;

        public AsyncRollingFileAppender()
        {
            _pendingTasks = new Queue<LoggingEvent>();
            _manualResetEvent = new ManualResetEvent(false);

            Start();
        }

        /// <summary>
        /// Runs the wait for an empty queue on a pool thread so callers can await it.
        /// </summary>
        public Task Flush() => Task.Run(FlushQueue);

        protected override void Append(LoggingEvent[] loggingEvents)
        {
            foreach (var le in loggingEvents)
            {
                Append(le);
            }
        }

        protected override void Append(LoggingEvent loggingEvent)
        {
            // Filtering runs on the caller's thread, so rejected events never enter the queue.
            if (FilterEvent(loggingEvent))
            {
                Enqueue(loggingEvent);
            }
        }

        /// <summary>
        /// Writes the pending events and closes the file before Close returns, so a restarted
        /// appender can open the same file.
        /// </summary>
        protected override void OnClose()
        {
            FlushQueue();
            
            _onClosing = true;
            _manualResetEvent.WaitOne(TimeSpan.FromSeconds(10.0));

            base.OnClose();
        }

        /// <summary>
        /// Returns once the background task has taken every event off the queue; the last event
        /// taken may still be inside base.Append.
        /// </summary>
        private void FlushQueue()
        {
            while (_pendingTasks.Count > 0);
        }

        private void Start()
        {
            if (!_onClosing)
            {
                _loggingTask = GetLogMessagesThread();
                _loggingTask.Start();
            }
        }

        private Task GetLogMessagesThread()
        {
            return new Task(LogMessages);
        }

        private void LogMessages()
        {
            while (!_onClosing)
            {
                LoggingEvent le = null;
                while (!DeQueue(out le))
                {
                    Thread.Sleep(10);
                    if (_onClosing)
                    {
                        // On closing the inner loop exits with le still null, hence the null check
                        // below.
                        break;
                    }
                }

                if(le != null)
                    base.Append(le);
            }

            // Tells OnClose that no further write will start.
            _manualResetEvent.Set();
        }

        private void Enqueue(LoggingEvent loggingEvent)
        {
            lock (_lockObject)
            {
                _pendingTasks.Enqueue(loggingEvent);
            } 
        }

        private bool DeQueue(out LoggingEvent loggingEvent)
        {
            lock (_lockObject)
            {
                if (_pendingTasks.Count > 0)
                {
                    loggingEvent = _pendingTasks.Dequeue();
                    return true;
                }
                else
                {
                    loggingEvent = null;
                    return false;
                }
            }
        }
    }
}
