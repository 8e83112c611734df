using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NorvoFen.RuntimeGui.UI.Progress;
using NorvoFen.Tests.SolsaRel;
using Xunit;

namespace NorvoFen.Tests.RuntimeGui
{
    [Collection(UiThread.Collection)]
    public class LongProgressGuiSingleThreadedTests
    {
        [Fact]
        public void StepsOnTheCallingThreadUntilCancelledAndGivesTheParentBack()
        {
            UiThread.Run(() =>
            {
                using (var parent = new Form())
                {
                    parent.Show();
                    var steps = 0;
                    using (var progress = new LongProgressGuiSingleThreaded(parent))
                    {
                        Assert.False(parent.Enabled);
                        progress.Text = "Lese Dateien...";
                        var window = Application.OpenForms.OfType<ProgressForm>().Single();
                        Assert.Same(window, progress.Win32Window);
                        Assert.Equal("Lese Dateien...", window.ProgressText);

                        var cancel = (Button)typeof(ProgressForm).GetField("_cancelButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window);
                        var stopped = Record.Exception((Action)(() =>
                        {
                            while (true)
                            {
                                progress.Step();
                                if (++steps == 3) cancel.PerformClick();
                            }
                        }));
                        // Step runs the window's Step through Control.Invoke, which Mono wraps in a TargetInvocationException.
                        Assert.IsType<OperationCanceledException>((stopped as TargetInvocationException)?.InnerException ?? stopped);
                    }
                    Assert.Equal(3, steps);
                    Assert.True(parent.Enabled);
                    Assert.Empty(Application.OpenForms.OfType<ProgressForm>());
                }
            });
        }
    }
}
