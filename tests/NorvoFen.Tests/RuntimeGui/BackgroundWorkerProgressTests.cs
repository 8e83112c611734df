using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using NorvoFen.RuntimeGui.Progress;
using NorvoFen.Tests.SolsaRel;
using Xunit;

namespace NorvoFen.Tests.RuntimeGui
{
    [Collection(UiThread.Collection)]
    public class BackgroundWorkerProgressTests
    {
        [Fact]
        public void RunsTheWorkToItsEndAndReportsProgress()
        {
            var reported = new List<object>();
            RunWorkerCompletedEventArgs completed = null;

            UiThread.Run(() =>
            {
                // As 027's MainController opens it.
                using (new BackgroundWorkerLongProgressGui(new BackgroundWorkerLongProgressGuiParameters
                {
                    WindowIsMovable = true,
                    CenterMode = CenterMode.CenterScreen,
                    TopMode = TopMode.NoTop,
                    CancellationMode = ProgressCancellationMode.WithCancelButton,
                    Text = "Konvertiere...",
                    Worker = (o, e) =>
                    {
                        var worker = (BackgroundWorker)o;
                        worker.ReportProgress(50, "Hälfte");
                        Thread.Sleep(200);
                        e.Result = 42;
                    },
                    ProgressChanged = (o, e) => reported.Add(e.UserState),
                    RunWorkerCompleted = (o, e) => completed = e
                }))
                {
                }
            });

            Assert.Equal(new object[] { "Hälfte" }, reported);
            Assert.False(completed.Cancelled);
            Assert.Equal(42, completed.Result);
        }

        [Fact]
        public void TheCancelButtonStopsTheWork()
        {
            bool cancelHandlerCalled = false;
            var workerStopped = new ManualResetEventSlim();

            UiThread.Run(() =>
            {
                UiThread.After(500, ProgressDialogs.ClickCancel<BackgroundWorkerLongProgressForm>);
                using (new BackgroundWorkerLongProgressGui(new BackgroundWorkerLongProgressGuiParameters
                {
                    Worker = (o, e) =>
                    {
                        var worker = (BackgroundWorker)o;
                        while (!worker.CancellationPending) Thread.Sleep(20);
                        e.Cancel = true;
                        workerStopped.Set();
                    },
                    CancelButtonClicked = () =>
                    {
                        cancelHandlerCalled = true;
                        return null;
                    }
                }))
                {
                }
            });

            Assert.True(cancelHandlerCalled);
            Assert.True(workerStopped.Wait(5000));
        }
    }
}
