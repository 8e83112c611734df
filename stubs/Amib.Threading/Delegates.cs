// Stand-in for SmartThreadPool's (Amib.Threading) delegates, enums and start settings that 015 uses.
namespace Amib.Threading
{
    public delegate object WorkItemCallback(object state);

    public delegate void PostExecuteWorkItemCallback(IWorkItemResult workItemResult);

    public enum WorkItemPriority
    {
        Lowest,
        BelowNormal,
        Normal,
        AboveNormal,
        Highest,
    }

    /// <summary>When the post-execute callback runs; this stand-in runs it after every item.</summary>
    public enum CallToPostExecute
    {
        Never,
        WhenWorkItemCanceled,
        WhenWorkItemNotCanceled,
        Always,
    }

    public class STPStartInfo
    {
        public int MaxWorkerThreads { get; set; } = System.Environment.ProcessorCount * 4;

        /// <summary>Names the pool's performance counters; this stand-in publishes none.</summary>
        public string PerformanceCounterInstanceName { get; set; }
    }

    public class WIGStartInfo
    {
    }

    public interface IWaitableResult
    {
        System.Threading.WaitHandle GetWaitHandle();
    }

    public interface IWorkItemResult : IWaitableResult
    {
        bool IsCompleted { get; }
        bool IsCanceled { get; }
        object Result { get; }
        object Exception { get; }
        object State { get; }
    }

    public interface IWorkItemsGroup
    {
        IWorkItemResult QueueWorkItem(WorkItemCallback callback, object state, PostExecuteWorkItemCallback postExecute, WorkItemPriority priority);
        IWorkItemResult QueueWorkItem(WorkItemCallback callback, object state, PostExecuteWorkItemCallback postExecute, CallToPostExecute callToPostExecute, WorkItemPriority priority);
        void Cancel();
        void WaitForIdle();
        bool WaitForIdle(System.TimeSpan timeout);
    }
}
