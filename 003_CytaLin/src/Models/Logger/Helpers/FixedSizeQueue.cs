using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace CytaLin.Models.Logger.Helpers
{
    /// <summary>
    /// Keeps at most Limit items by dropping the oldest when full; safe for concurrent writers.
    /// </summary>
    public class FixedSizeQueue<T> : IReadOnlyCollection<T>
    {
        private ConcurrentQueue<T> _queue = new ConcurrentQueue<T>();
        private int _count;

        public int Limit { get; private set; }

        public FixedSizeQueue(int limit)
        {
            Limit = limit;
        }

        public void Enqueue(T obj)
        {
            _queue.Enqueue(obj);
            Interlocked.Increment(ref _count);

            // Calculate the number of items to be removed by this thread in a thread safe manner
            int currentCount;
            int countAfterDequeues;
            do
            {
                // CAS loop clamps the counter to Limit; the thread that wins the clamp owns
                // dequeuing the surplus, e.g. count 52 with limit 50 means this thread removes 2.
                currentCount = _count;
                countAfterDequeues = Math.Min(currentCount, Limit);
            } while (currentCount != Interlocked.CompareExchange(ref _count, countAfterDequeues, currentCount));

            // Dequeue only the excess items so that at most we will only have our limit in the queue, 
            // no matter how many threads are enqueuing concurrently
            while (currentCount-- > countAfterDequeues && _queue.TryDequeue(out T dequeuedObj))
            {
                continue;
            }
        }

        public int Count => _count;

        public IEnumerator<T> GetEnumerator() => _queue.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _queue.GetEnumerator();
    }
}
