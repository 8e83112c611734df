using System;
using Amib.Threading;
using Amib.Threading.Internal;
namespace NorvoFen.RuntimeBase.ThreadPooling
{
    /// <summary>
    /// This exception is thrown when an item is being enqueued to the thread pool, but the thread pool wasn't initialized.
    /// </summary>
    [Serializable]
    public class ThreadPoolNotInitializedException : Exception
    {
        /// <summary>
        /// Also thrown after shutdown has begun, not only before the pool is started.
        /// </summary>
        public ThreadPoolNotInitializedException() : this("Der Threadpool wurde noch nicht initialisiert.") { }
        public ThreadPoolNotInitializedException(string message) : base(message) { }
        public ThreadPoolNotInitializedException(string message, Exception inner) : base(message, inner) { }
    }
}
