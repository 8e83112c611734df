/*
 * Cancellation checks for code running on SmartThreadPool threads. Check consults both a
 * caller-supplied IAsynchronousCancel and the canceled state of the current pool work item, and
 * CheckThrowCancel turns a positive result into OperationCanceledException; ToCancelable adapts a
 * BackgroundWorker's pending cancellation to a Cancelable.
 */
using Amib.Threading;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using Ralvenor.VoyagerLibrary.Common.IO;
namespace NorvoFen.RuntimeBase.ThreadPooling
{
    public static class AsynchronousCancelHelper
    {
        public static bool IsWorkItemCanceled()
        {
            // Reads non-public SmartThreadPool members through reflection; if the property, its
            // CurrentWorkItem or either value is missing or null, the result is false.
            var ent = typeof(SmartThreadPool).GetProperty("CurrentThreadEntry", BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null);
            var wi = ent?.GetType().GetProperty("CurrentWorkItem")?.GetValue(ent) as Amib.Threading.Internal.WorkItem;
            return wi != null && wi.IsCanceled;
        }
        public static bool Check(IAsynchronousCancel cancel)
        {
            // Yields the rest of the time slice before each check, so polling loops give other
            // threads a chance to run.
            Thread.Sleep(0);
            return (cancel != null && cancel.WantCancel) || IsWorkItemCanceled();
        }
        public static void ThrowCancel()
        {
            throw new System.OperationCanceledException();
        }
        public static void CheckThrowCancel(IAsynchronousCancel cancel)
        {
            if (Check(cancel))
                ThrowCancel();
        }
        public static Ralvenor.VoyagerLibrary.Common.IO.Cancelable ToCancelable(this BackgroundWorker bw)
            => new Ralvenor.VoyagerLibrary.Common.IO.Cancelable((c) =>
            {
                if (bw.CancellationPending)
                    return CancelMode.All;
                else
                    return CancelMode.None;
            });
    }
}
