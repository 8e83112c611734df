using System;
using System.Threading;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.CommonInterfaces
{
    /// <summary>
    /// Turns a cancel request into an OperationCanceledException, and tells such an exception
    /// from a real error.
    /// </summary>
    public static class CancelHelper
    {
        /// <summary>
        /// Asks cancelable with state; any answer but CancelMode.None throws. A null cancelable
        /// never cancels.
        /// </summary>
        public static void CheckThrowCancel(this Cancelable cancelable, object state = null)
        {
            if (cancelable != null && cancelable(state) != CancelMode.None)
            {
                throw new OperationCanceledException();
            }
        }

        public static Cancelable ToCancelable(CancellationToken cancellationToken)
        {
            return state => cancellationToken.IsCancellationRequested ? CancelMode.All : CancelMode.None;
        }

        /// <summary>
        /// True for an OperationCanceledException (TaskCanceledException too), also when it is
        /// wrapped as the inner exception of another one.
        /// </summary>
        public static bool IsOperationCanceledException(this Exception exception)
        {
            for (var current = exception; current != null; current = current.InnerException)
            {
                if (current is OperationCanceledException)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
