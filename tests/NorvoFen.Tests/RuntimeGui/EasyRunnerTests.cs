using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using NorvoFen.RuntimeGui.TaskProgressReplacement;
using NorvoFen.Tests.SolsaRel;
using Xunit;

namespace NorvoFen.Tests.RuntimeGui
{
    [Collection(UiThread.Collection)]
    public class EasyRunnerTests
    {
        [Fact]
        public void TheCancelButtonStopsTheWorkAndTheCancelReachesTheCaller()
        {
            Exception caught = null;
            var workerSawCancel = false;

            UiThread.Run(() =>
            {
                UiThread.After(500, ProgressDialogs.ClickCancel<TaskBackgroundWorkerLongProgressForm<TbwIn, TbwOut>>);
                var task = TaskBackgroundWorkerLongProgressGuiEasyRunner.Run(new TaskBackgroundWorkerLongProgressGuiEasyRunnerParameters
                {
                    Text = "Bitte warten...",
                    Worker = async (input, progress, context, token) =>
                    {
                        try
                        {
                            while (true) await Task.Delay(20, token);
                        }
                        finally
                        {
                            workerSawCancel = token.IsCancellationRequested;
                        }
                    }
                });
                while (!task.IsCompleted)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                caught = task.Exception?.GetBaseException();
            });

            Assert.True(workerSawCancel);
            Assert.IsAssignableFrom<OperationCanceledException>(caught);
        }
    }
}
