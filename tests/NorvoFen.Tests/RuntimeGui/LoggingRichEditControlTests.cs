using System.Windows.Forms;
using NorvoFen.RuntimeGui.MiscControls;
using NorvoFen.Tests.SolsaRel;
using Xunit;

namespace NorvoFen.Tests.RuntimeGui
{
    [Collection(UiThread.Collection)]
    public class LoggingRichEditControlTests
    {
        [Fact]
        public void ShowsTheLinesAndCountsErrorsAndWarnings()
        {
            string text = null;
            int errors = -1, warnings = -1;

            UiThread.Run(() =>
            {
                using (var form = new Form())
                using (var log = new LoggingRichEditControl { Dock = DockStyle.Fill })
                {
                    form.Controls.Add(log);
                    form.Show();
                    log.Log("Erste Zeile");
                    log.LogError("Datei fehlt");
                    log.LogWarning("Langsam");
                    Application.DoEvents();
                    text = log.Text;
                    errors = log.ErrorCount;
                    warnings = log.WarningCount;
                }
            });

            Assert.Contains("Erste Zeile", text);
            Assert.Contains("Datei fehlt", text);
            Assert.Contains("Langsam", text);
            Assert.Equal(1, errors);
            Assert.Equal(1, warnings);
        }
    }
}
