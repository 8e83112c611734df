// Stand-in for SmartThreadPool (Amib.Threading): runs work items on background threads of the .NET thread pool and tracks when all are done.
using System;
using System.Linq;
using System.Threading;
using Amib.Threading.Internal;

namespace Amib.Threading
{
    public class SmartThreadPool
    {
        [ThreadStatic] private static ThreadEntry _currentThreadEntry;

        private readonly ManualResetEvent _idle = new ManualResetEvent(true);
        private int _inUse;
        private volatile bool _shutDown;

        public SmartThreadPool(STPStartInfo startInfo)
        {
        }

        /// <summary>The entry of the pool thread that calls this, or null on other threads.</summary>
        private static ThreadEntry CurrentThreadEntry => _currentThreadEntry;

        public bool IsIdle => Volatile.Read(ref _inUse) == 0;

        public void Start()
        {
        }

        public IWorkItemsGroup CreateWorkItemsGroup(int concurrency, WIGStartInfo startInfo) => new WorkItemsGroup(this, concurrency);

        internal void Run(WorkItem item, Action after)
        {
            lock (_idle)
                if (++_inUse == 1)
                    _idle.Reset();
            System.Threading.ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    if (!_shutDown)
                    {
                        _currentThreadEntry = new ThreadEntry { CurrentWorkItem = item };
                        item.Execute();
                    }
                    else
                        item.Cancel();
                }
                finally
                {
                    _currentThreadEntry = null;
                    // The group's next item is handed on first: idle means none queued or running.
                    after();
                    lock (_idle)
                        if (--_inUse == 0)
                            _idle.Set();
                }
            });
        }

        public void WaitForIdle() => _idle.WaitOne();

        public bool WaitForIdle(TimeSpan timeout) => _idle.WaitOne(timeout);

        public void Shutdown() => Shutdown(TimeSpan.Zero);

        /// <summary>Items not yet begun are canceled; running ones get the given time to finish.</summary>
        public void Shutdown(TimeSpan timeout)
        {
            _shutDown = true;
            _idle.WaitOne(timeout);
        }

        /// <summary>Waits until one of the items is done; returns its index.</summary>
        public static int WaitAny(IWaitableResult[] results)
            => WaitHandle.WaitAny(results.Select(r => r.GetWaitHandle()).ToArray());

        private sealed class ThreadEntry
        {
            public WorkItem CurrentWorkItem { get; set; }
        }
    }
}
