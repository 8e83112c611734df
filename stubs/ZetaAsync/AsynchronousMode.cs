// Stand-in for the maker's ZetaAsync library (order positions stored in the background): replaces its AsynchronousMode, how a work item runs.
namespace ZetaAsync
{
    /// <summary>
    /// The thread pool tells three modes apart: Auto, UseBackgroundThreadPool and Synchronously.
    /// The other names that callers use stand for one of these.
    /// </summary>
    public enum AsynchronousMode
    {
        /// <summary>Synchronously on a background thread, else in the background thread pool.</summary>
        Auto = 0,

        /// <summary>Queued in the background thread pool.</summary>
        UseBackgroundThreadPool = 1,
        QueueUserWorkItem = UseBackgroundThreadPool,
        SeparateThreads = UseBackgroundThreadPool,
        WaitableAsyncThread = UseBackgroundThreadPool,
        NotifyStarted = UseBackgroundThreadPool,
        Force = UseBackgroundThreadPool,
        True = UseBackgroundThreadPool,

        /// <summary>Run at once on the calling thread.</summary>
        Synchronously = 2,
        Synchronous = Synchronously,
        Synchron = Synchronously,
        SynchronousNotImportant = Synchronously,
        IndependentSynchronous = Synchronously,
        NoThreading = Synchronously,
        NoAsnyc = Synchronously,
        No = Synchronously,
        False = Synchronously,
        Silent = Synchronously,
        NotQueued = Synchronously
    }
}
