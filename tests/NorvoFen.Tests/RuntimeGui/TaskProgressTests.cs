using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using NorvoFen.RuntimeGui.TaskBackgroundWorkerReplacement;
using NorvoFen.RuntimeGui.TaskProgressReplacement;
using NorvoFen.Tests.SolsaRel;
using Xunit;

namespace NorvoFen.Tests.RuntimeGui
{
    [Collection(UiThread.Collection)]
    public class TaskProgressTests
    {
        private static void runOnUi(Func<Task> run)
        {
            UiThread.Run(() =>
            {
                // A control made on this thread installs the WinForms synchronization context that the awaits return through.
                new Control().Dispose();
                var task = run();
                while (!task.IsCompleted)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                task.GetAwaiter().GetResult();
            });
        }

        [Fact]
        public void CreateRunsTheWorkToItsEndAndReportsProgress()
        {
            var reported = new List<int>();
            string result = null;

            runOnUi(async () =>
            {
                await using var gui = await TaskBackgroundWorkerLongProgressGui<string, string>.Create(
                    new TaskBackgroundWorkerLongProgressGuiParameters<string, string>
                    {
                        Text = "Bitte warten...",
                        Worker = async (input, progress, context, token) =>
                        {
                            progress.Report(new TaskBackgroundWorkerProgressInfo { Percent = 50 });
                            await Task.Delay(200, token);
                            return "fertig";
                        },
                        ProgressChanged = info => reported.Add(info.Percent),
                        Success = output =>
                        {
                            result = output;
                            return Task.CompletedTask;
                        }
                    });
            });

            Assert.Equal(new[] { 50 }, reported);
            Assert.Equal("fertig", result);
        }

        [Fact]
        public void TheCancelButtonCancelsTheWork()
        {
            var cancelled = false;

            runOnUi(async () =>
            {
                UiThread.After(500, ProgressDialogs.ClickCancel<TaskBackgroundWorkerLongProgressForm<string, string>>);
                await using var gui = await TaskBackgroundWorkerLongProgressGui<string, string>.Create(
                    new TaskBackgroundWorkerLongProgressGuiParameters<string, string>
                    {
                        CancellationMode = TaskBackgroundWorkerLongProgressCancellationMode.Cancelable,
                        Worker = async (input, progress, context, token) =>
                        {
                            while (!token.IsCancellationRequested) await Task.Delay(20);
                            return null;
                        },
                        Cancelled = () =>
                        {
                            cancelled = true;
                            return Task.CompletedTask;
                        }
                    });
            });

            Assert.True(cancelled);
        }
    }
}
