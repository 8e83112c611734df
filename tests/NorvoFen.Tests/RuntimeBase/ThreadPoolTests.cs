using System;
using System.Collections.Concurrent;
using System.Threading;
using NorvoFen.RuntimeBase.ThreadPooling;
using Xunit;
using ZetaAsync;

namespace NorvoFen.Tests.RuntimeBase
{
    public class ThreadPoolTests : IThreadPoolEnvironment
    {
        private readonly ConcurrentQueue<Exception> _notified = new ConcurrentQueue<Exception>();

        void IThreadPoolEnvironment.NotifyAboutException(Exception x) => _notified.Enqueue(x);
        void IThreadPoolEnvironment.ApplyCulture() { }

        // The program queues from its (foreground) UI thread; from a background thread the pool runs work inline.
        private static void onForegroundThread(Action action)
        {
            var thread = new Thread(() => action()) { IsBackground = false };
            thread.Start();
            thread.Join();
        }

        private static ThreadQueuePostExecuteCallbackParameters queue(string description, ThreadQueueWorkItemCallback callback)
        {
            ThreadQueuePostExecuteCallbackParameters reported = null;
            var parameters = new ThreadQueueWorkItemCallbackParameters
            {
                Finished = new ManualResetEventSlim(),
                PostExecuteTag = description,
                PostExecute = p => reported = p,
            };
            onForegroundThread(() => ThreadPoolManager.Instance.QueueWorkItem(description, AsynchronousMode.UseBackgroundThreadPool, callback, parameters));
            Assert.True(ThreadPoolManager.Instance.WaitForIdle(TimeSpan.FromSeconds(20)));
            parameters.WaitFinishedTimeout();
            // Finished is set before the post-execute callback runs: wait for its report too.
            SpinWait.SpinUntil(() => Volatile.Read(ref reported) != null, TimeSpan.FromSeconds(20));
            return reported;
        }

        [Fact]
        public void QueuedWorkRunsInTheBackgroundOneAfterAnotherAndReportsHowItEnded()
        {
            ThreadPoolManager.Instance.SetEnvironment(this);
            ThreadPoolManager.Instance.Start();
            var order = new ConcurrentQueue<string>();

            var done = queue("first", p =>
            {
                Thread.Sleep(200);
                order.Enqueue(Thread.CurrentThread.IsBackground ? "first in background" : "first in foreground");
            });
            Assert.True(done.IsCompleted);
            Assert.False(done.IsCanceled);
            Assert.Null(done.Exception);
            Assert.Equal("first", done.Description);
            Assert.Equal("first", done.Tag);
            Assert.Equal(new[] { "first in background" }, order.ToArray());
            Assert.True(ThreadPoolManager.Instance.IsIdle);

            var canceled = queue("canceled", p => throw new OperationCanceledException());
            Assert.True(canceled.IsCanceled);
            Assert.False(canceled.IsCompleted);

            var failed = queue("failed", p => throw new InvalidOperationException("disk full"));
            Assert.IsType<InvalidOperationException>(failed.Exception);
            Assert.Contains(_notified, x => x.Message == "disk full");

            // Finished is set also for an item queued without a post-execute callback.
            var unreported = new ThreadQueueWorkItemCallbackParameters { Finished = new ManualResetEventSlim() };
            onForegroundThread(() => ThreadPoolManager.Instance.QueueWorkItem("unreported", AsynchronousMode.UseBackgroundThreadPool, p => { }, unreported));
            Assert.True(unreported.Finished.Wait(TimeSpan.FromSeconds(20)));

            var inline = false;
            onForegroundThread(() => ThreadPoolManager.Instance.QueueWorkItem("inline", AsynchronousMode.Synchronously, p => inline = !Thread.CurrentThread.IsBackground));
            Assert.True(inline);
        }

        /// <summary>Items of the main group run one after another: the wait ends only when none is queued or running.</summary>
        [Fact]
        public void WaitForIdleReturnsWhenEveryQueuedItemHasRun()
        {
            ThreadPoolManager.Instance.SetEnvironment(this);
            ThreadPoolManager.Instance.Start();
            var done = 0;
            onForegroundThread(() =>
            {
                for (var i = 0; i < 3; i++)
                    ThreadPoolManager.Instance.QueueWorkItem("item " + i, AsynchronousMode.UseBackgroundThreadPool, p =>
                    {
                        Thread.Sleep(50);
                        Interlocked.Increment(ref done);
                    });
            });

            Assert.True(ThreadPoolManager.Instance.WaitForIdle(TimeSpan.FromSeconds(20)));
            Assert.Equal(3, Volatile.Read(ref done));
        }
    }
}
