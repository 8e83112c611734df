// Stand-in for SmartThreadPool's (Amib.Threading) work items group: its items run on the pool, at most `concurrency` at a time, highest priority first.
using System;
using System.Collections.Generic;
using System.Threading;
using Amib.Threading.Internal;

namespace Amib.Threading
{
    internal sealed class WorkItemsGroup : IWorkItemsGroup
    {
        private readonly SmartThreadPool _pool;
        private readonly int _concurrency;
        private readonly List<WorkItem> _waiting = new List<WorkItem>();
        private readonly ManualResetEvent _idle = new ManualResetEvent(true);
        private int _running;

        internal WorkItemsGroup(SmartThreadPool pool, int concurrency)
        {
            _pool = pool;
            _concurrency = Math.Max(1, concurrency);
        }

        public IWorkItemResult QueueWorkItem(WorkItemCallback callback, object state, PostExecuteWorkItemCallback postExecute, WorkItemPriority priority)
            => QueueWorkItem(callback, state, postExecute, CallToPostExecute.Always, priority);

        public IWorkItemResult QueueWorkItem(WorkItemCallback callback, object state, PostExecuteWorkItemCallback postExecute, CallToPostExecute callToPostExecute, WorkItemPriority priority)
        {
            var item = new WorkItem(callback, state, postExecute, priority);
            lock (_waiting)
            {
                var index = _waiting.FindIndex(w => w.Priority < priority);
                _waiting.Insert(index < 0 ? _waiting.Count : index, item);
                _idle.Reset();
            }
            startNext();
            return item;
        }

        private void startNext()
        {
            WorkItem next;
            lock (_waiting)
            {
                if (_running >= _concurrency || _waiting.Count == 0)
                    return;
                next = _waiting[0];
                _waiting.RemoveAt(0);
                _running++;
            }
            _pool.Run(next, () =>
            {
                lock (_waiting)
                {
                    _running--;
                    if (_running == 0 && _waiting.Count == 0)
                        _idle.Set();
                }
                startNext();
            });
        }

        public void Cancel()
        {
            WorkItem[] dropped;
            lock (_waiting)
            {
                dropped = _waiting.ToArray();
                _waiting.Clear();
                if (_running == 0)
                    _idle.Set();
            }
            foreach (var item in dropped)
                item.Cancel();
        }

        public void WaitForIdle() => _idle.WaitOne();

        public bool WaitForIdle(TimeSpan timeout) => _idle.WaitOne(timeout);
    }
}
