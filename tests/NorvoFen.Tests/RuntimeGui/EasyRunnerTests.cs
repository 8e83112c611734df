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
        public void AWorkerThatCancelsReachesTheCallerAsOperationCanceled()
        {
            Exception caught = null;

            UiThread.Run(() =>
            {
                var task = TaskBackgroundWorkerLongProgressGuiEasyRunner.Run(new TaskBackgroundWorkerLongProgressGuiEasyRunnerParameters
                {
                    Text = "Bitte warten...",
                    Worker = async (input, progress, context, token) =>
                    {
                        await Task.Delay(100);
                        throw new OperationCanceledException("Abgebrochen");
                    }
                });
                while (!task.IsCompleted)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                caught = Record.Exception(() => task.GetAwaiter().GetResult());
            });

            Assert.IsType<OperationCanceledException>(caught);
            Assert.Equal("Abgebrochen", caught.Message);
        }
    }
}
