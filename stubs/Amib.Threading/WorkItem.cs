// Stand-in for SmartThreadPool's (Amib.Threading) work item: one queued call, its state and its outcome.
using System;
using System.Threading;

namespace Amib.Threading.Internal
{
    public sealed class WorkItem : IWorkItemResult
    {
        private readonly WorkItemCallback _callback;
        private readonly PostExecuteWorkItemCallback _postExecute;
        private readonly ManualResetEvent _done = new ManualResetEvent(false);
        private int _started;

        internal WorkItem(WorkItemCallback callback, object state, PostExecuteWorkItemCallback postExecute, WorkItemPriority priority)
        {
            _callback = callback;
            State = state;
            _postExecute = postExecute;
            Priority = priority;
        }

        internal WorkItemPriority Priority { get; }
        public bool IsCompleted { get; private set; }
        public bool IsCanceled { get; private set; }
        public object Result { get; private set; }
        public object Exception { get; private set; }
        public object State { get; }

        public WaitHandle GetWaitHandle() => _done;

        /// <summary>A waiting item is dropped; a running item sees IsCanceled set and may stop itself.</summary>
        internal void Cancel()
        {
            IsCanceled = true;
            if (Interlocked.Exchange(ref _started, 1) == 0)
                finish();
        }

        internal void Execute()
        {
            if (Interlocked.Exchange(ref _started, 1) != 0)
                return;
            try
            {
                Result = _callback(State);
            }
            catch (Exception ex)
            {
                Exception = ex;
            }
            IsCompleted = !IsCanceled;
            finish();
        }

        private void finish()
        {
            try
            {
                _postExecute?.Invoke(this);
            }
            catch (Exception ex)
            {
                Exception ??= ex;
            }
            _done.Set();
        }
    }
}
