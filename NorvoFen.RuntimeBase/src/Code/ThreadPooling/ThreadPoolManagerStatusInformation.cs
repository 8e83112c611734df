namespace NorvoFen.RuntimeBase.Code.ThreadPooling
{
    /// <summary>
    /// Information structure about the thread pool manager status.  
    /// </summary>
    public sealed class ThreadPoolManagerStatusInformation
    {
        /// <summary>
        /// Gets the number of threads that have been created and are
        /// ready to do work.
        /// </summary>
        /// <value>The number of active threads.</value>
        public int NumberOfActiveThreads {get; set;}
        /// <summary>
        /// Gets the number of threads that are actively working.
        /// </summary>
        /// <value>The number of threads currently in use.</value>
        public int NumberOfThreadsInUse {get; set;}
        /// <summary>
        /// Gets the number of queued work items waiting for execution.
        /// </summary>
        /// <value>The number of queued work items.</value>
        public int NumberOfQueuedWorkItems {get; set;}
        /// <summary>
        /// Gets the total number of work items that have been
        /// completed since the pool was started.
        /// </summary>
        /// <value>The number of work items completed.</value>
        public int NumberOfCompletedWorkItems {get; set;}
    }
}
