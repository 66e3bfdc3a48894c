using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NLog;

namespace Syvilin.Mqueue
{
    /// <summary>
    /// Processes the enqueued items one at a time on its own thread, highest priority first. Each item goes to
    /// every processor registered for a type it is assignable to; a processor that returns false (or throws)
    /// gets the item again after <see cref="RetryDelay"/>, at most <see cref="Retries"/> times.
    /// </summary>
    public sealed class ProcessQueue : IProcessQueue, IDisposable
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly List<Processor> processors = new List<Processor>();
        /// <summary>
        /// One queue per priority, keys sorted by enum value, so Next reverses them. Its lock also
        /// guards retries and disposed.
        /// </summary>
        private readonly SortedDictionary<Priority, Queue<Entry>> items = new SortedDictionary<Priority, Queue<Entry>>();
        private readonly List<Entry> retries = new List<Entry>();
        private readonly Thread worker;
        private bool disposed;

        public ProcessQueue(string name = nameof(ProcessQueue))
        {
            foreach (Priority priority in Enum.GetValues(typeof(Priority)))
            {
                items.Add(priority, new Queue<Entry>());
            }

            // Background, so it does not keep the process alive; items still queued at exit are
            // lost.
            worker = new Thread(Run) { IsBackground = true, Name = name };
            worker.Start();
        }

        public TimeSpan RetryDelay { get; set; } = TimeSpan.FromSeconds(10);

        public int Retries { get; set; } = 3;

        public void Enqueue(object item, Priority priority = Priority.Normal)
        {
            if (item == null)
                return;
            lock (items)
            {
                items[priority].Enqueue(new Entry { Item = item, Priority = priority });
                // Wakes the worker, whether it is idle or waiting for a retry to fall due.
                Monitor.PulseAll(items);
            }
        }

        public void AddProcessing<T>(Func<T, bool> processor)
        {
            lock (processors)
            {
                // Process hands Call only items that Type accepts, so the cast does not fail
                // there.
                processors.Add(new Processor { Type = typeof(T), Original = processor, Call = o => processor((T)o) });
            }
        }

        public void RemoveProcessing<T>(Func<T, bool> processor)
        {
            lock (processors)
            {
                // Removes the first match only; a processor added twice must be removed twice.
                var index = processors.FindIndex(p => p.Type == typeof(T) && Equals(p.Original, processor));
                if (index >= 0)
                    processors.RemoveAt(index);
            }
        }

        public void Dispose()
        {
            lock (items)
            {
                // The worker stops at its next check: an item being processed finishes, while
                // queued items and retries are dropped.
                disposed = true;
                Monitor.PulseAll(items);
            }
        }

        private void Run()
        {
            while (true)
            {
                Entry entry = null;
                lock (items)
                {
                    while (!disposed && (entry = Next()) == null)
                    {
                        var due = retries.Count == 0 ? Timeout.InfiniteTimeSpan : retries.Min(r => r.Due) - DateTime.UtcNow;
                        if (retries.Count == 0 || due > TimeSpan.Zero)
                            Monitor.Wait(items, due);
                    }

                    if (disposed)
                        return;
                }

                // Runs outside the lock, so Enqueue and Dispose do not block while processors run.
                Process(entry);
            }
        }

        /// <summary>
        /// The first due retry, else the oldest item of the highest priority. Called under the items lock.
        /// </summary>
        private Entry Next()
        {
            // Due retries come before any new item, even a Low retry before a new High item.
            var retry = retries.FirstOrDefault(r => r.Due <= DateTime.UtcNow);
            if (retry != null)
            {
                retries.Remove(retry);
                return retry;
            }

            var queue = items.Values.Reverse().FirstOrDefault(q => q.Count > 0);
            return queue?.Dequeue();
        }

        private void Process(Entry entry)
        {
            List<Processor> targets;
            lock (processors)
            {
                // A retry goes only to the processor that failed it; if that processor was removed
                // meanwhile, the retry is dropped.
                targets = entry.Processor != null
                    ? processors.Where(p => p == entry.Processor).ToList()
                    : processors.Where(p => p.Type.IsInstanceOfType(entry.Item)).ToList();
            }

            foreach (var processor in targets)
            {
                bool done;
                try
                {
                    done = processor.Call(entry.Item);
                }
                catch (Exception e)
                {
                    logger.Warn(e, $"Processing of {entry.Item.GetType().Name} failed.");
                    done = false;
                }

                // Attempt counts retries: with Retries 3 a processor runs at most four times per
                // item.
                if (!done && entry.Attempt < Retries)
                {
                    lock (items)
                    {
                        retries.Add(new Entry { Item = entry.Item, Priority = entry.Priority, Processor = processor, Attempt = entry.Attempt + 1, Due = DateTime.UtcNow + RetryDelay });
                    }
                }
            }
        }

        private sealed class Processor
        {
            public Type Type;
            public Delegate Original;
            public Func<object, bool> Call;
        }

        private sealed class Entry
        {
            public object Item;
            public Priority Priority;
            public Processor Processor;
            public int Attempt;
            public DateTime Due;
        }
    }
}
