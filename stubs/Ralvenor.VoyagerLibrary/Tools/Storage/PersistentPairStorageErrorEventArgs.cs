// Stand-in for the maker's Ralvenor.VoyagerLibrary: asks the program what to do when a pair storage fails to read or write its file.
namespace Ralvenor.VoyagerLibrary.Tools.Storage
{
    using System;

    public class PersistentPairStorageErrorEventArgs : EventArgs
    {
        public PersistentPairStorageErrorEventArgs(Exception exception, int retryCount)
        {
            Exception = exception;
            RetryCount = retryCount;
        }

        public Exception Exception { get; }

        /// <summary>How many times the operation has been retried so far (0 on the first failure).</summary>
        public int RetryCount { get; }

        public CheckHandleExceptionResult Result { get; set; } = CheckHandleExceptionResult.Error;

        public TimeSpan RetrySleepDelay { get; set; } = TimeSpan.FromMilliseconds(200);
    }
}
