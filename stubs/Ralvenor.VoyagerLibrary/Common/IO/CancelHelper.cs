// Stand-in for the maker's Ralvenor.VoyagerLibrary: asks a Cancelable callback and turns "cancel" into an OperationCanceledException.
namespace Ralvenor.VoyagerLibrary.Common.IO
{
    using System;
    using System.Threading;

    public static class CancelHelper
    {
        public static void CheckThrowCancel(this Cancelable cancelable) => CheckThrowCancel(cancelable, null);

        public static void CheckThrowCancel(this Cancelable cancelable, object userState)
        {
            if (cancelable != null && cancelable(userState) == CancelMode.Cancel)
            {
                throw new OperationCanceledException();
            }
        }

        public static Cancelable ToCancelable(CancellationToken cancellationToken) =>
            _ => cancellationToken.IsCancellationRequested ? CancelMode.Cancel : CancelMode.None;

        /// <summary>True when the exception, or one that it wraps, tells of a cancelled operation.</summary>
        public static bool IsOperationCanceledException(Exception exception)
        {
            for (var x = exception; x != null; x = x.InnerException)
            {
                if (x is OperationCanceledException) return true;
                if (x is AggregateException a && a.InnerExceptions.Count == 1 && IsOperationCanceledException(a.InnerExceptions[0])) return true;
            }
            return false;
        }
    }
}
