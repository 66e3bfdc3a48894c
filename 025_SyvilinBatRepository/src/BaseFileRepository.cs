using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace  Syvilin.Bat.Repository
{
    public abstract class BaseFileRepository<T> : IFileRepository<T>
    {
        protected BlockingCollection<T> items;

        private const int NumberOfRetries = 3;      // Number of retries
        private const int DelayOnRetry = 5000;      // Delay of 5000ms btw retries
        /// <summary>
        /// Static in a generic class, so each closed type T gets its own lock: repositories of the
        /// same T share it, different T do not.
        /// </summary>
        private static readonly object lockObj= new object();

        public abstract IEnumerable<T> Load();

        public abstract void Save(IEnumerable<T> data);

        protected BaseFileRepository(string fileName)
        {
            if(string.IsNullOrWhiteSpace(fileName))
            {
                throw new ArgumentNullException("fileName");
            }
            FileName = fileName;
        }
    
        public string FileName { get; private set; }

        protected virtual void Dispose(bool disposing)
        {
            items?.Dispose();
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The first call creates the collection. Later calls empty it but keep the same instance.
        /// </summary>
        protected void ClearItems()
        {
            if (items == null)
            {
                items = new BlockingCollection<T>();
                return;
            }

            while(items.TryTake(out var _));
        }

        /// <summary>
        /// ClearItems must run first because items starts null. Null data is ignored.
        /// </summary>
        protected void InsertData(IEnumerable<T> data)
        {
            if(data == null)
            {
                return;
            }
            foreach (var item in data)
            {
                items.TryAdd(item);
            }
        }

         /// <summary>
        /// Synchronize ops to file,
        /// This is a workaround for this limitation in .NETStandard 2.0 
        ///  https://stackoverflow.com/questions/32639875/overload-method-with-optional-action-parameter#32640037
        /// </summary>
        protected static U SynchroOp<U>(Func<U> act)
        {
            lock (lockObj)
            {
                for (int i = 0; i < NumberOfRetries; ++i)
                {
                    try
                    {
                        return act();
                    }
                    catch (System.IO.IOException) when (i < NumberOfRetries - 1)
                    {
                        // IOException means that fileStream can't access because it is being used by another process, losing shared write acess
                    }
                    // Blocks while holding the lock after every retried IOException, so
                    // failures stall other callers about 10 s.
                    Task.Delay(DelayOnRetry).GetAwaiter().GetResult();
                }
                // Not reached in practice: the IOException from the last attempt propagates
                // to the caller.
                return default(U);
            }
        }

    }
}
