/*
 * A log4net appender that renders each logging event through the configured layout and keeps the
 * rendered text in a fixed-size queue. The queue can be seeded with earlier lines and read back as
 * a list.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

using CytaLin.Models.Logger.Helpers;

using log4net.Appender;
using log4net.Core;

namespace CytaLin.Models.Logger.Appenders
{
    /// <summary>
    /// Keeps the last rendered log lines in memory (for bug reports).
    /// </summary>
    internal class Log4NetQueueAppender : AppenderSkeleton
    {
        private readonly FixedSizeQueue<string> _queue;

        public Log4NetQueueAppender(int capacity, IEnumerable<string> bufferedItems = null)
        {
            _queue = new FixedSizeQueue<string>(capacity);
            // A null bufferedItems seeds nothing. Seeded lines go through the same Enqueue as live
            // events, so they are under the same capacity.
            foreach (var item in bufferedItems ?? Enumerable.Empty<string>())
                _queue.Enqueue(item);
        }

        /// <summary>
        /// With RequiresLayout true, log4net will not append without a layout, and
        /// RenderLoggingEvent needs one.
        /// </summary>
        protected override bool RequiresLayout => true;

        protected override void Append(LoggingEvent loggingEvent)
        {
            using (var writer = new StringWriter())
            {
                RenderLoggingEvent(writer, loggingEvent);
                _queue.Enqueue(writer.ToString());
            }
        }

        /// <summary>
        /// ToList returns a new list, so callers get a snapshot rather than the live queue.
        /// </summary>
        public List<string> GetBufferedItemsAsStrings() => _queue.ToList();
    }
}
