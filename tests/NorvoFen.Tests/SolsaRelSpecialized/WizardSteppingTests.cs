using System.Drawing;
using System.Windows.Forms;
using SolsaRel.Skinning.CustomTabControl;
using SolsaRel.Skinning.CustomWizardHandMade;
using NorvoFen.Tests.SolsaRel;
using Xunit;

namespace NorvoFen.Tests.SolsaRelSpecialized
{
    [Collection(UiThread.Collection)]
    public class WizardSteppingTests
    {
        [Fact]
        public void NextAndBackStepThroughThePagesAndTheHeaderFollows()
        {
            UiThread.Run(() =>
            {
                var wizard = new MyWizardTabControl { Dock = DockStyle.Fill };
                foreach (var title in new[] { "Layout", "Name", "Fertig" }) wizard.TabPages.Add(new MyWizardTabPage { Text = title });
                var header = new MyWizardTopHeaderPanelControl { Dock = DockStyle.Top };
                var footer = new MyWizardFooterPanelControl { Dock = DockStyle.Bottom };
                var vetoOnName = false;
                wizard.SelectedPageChanging += (s, e) => e.Cancel = vetoOnName && e.PrevPage?.Text == "Name";

                using (var form = new Form { ClientSize = new Size(600, 400) })
                {
                    form.Controls.Add(wizard);
                    form.Controls.Add(header);
                    form.Controls.Add(footer);
                    form.Show();
                    Application.DoEvents();
                    Assert.Equal(0, wizard.SelectedTabPageIndex);

                    Host.Call(wizard.NextButton, "OnClick", System.EventArgs.Empty);
                    Assert.Equal(1, wizard.SelectedTabPageIndex);
                    Assert.Equal("Name", header.Text);

                    // A handler that vetoes leaving the page keeps the wizard where it is.
                    vetoOnName = true;
                    Host.Call(wizard.NextButton, "OnClick", System.EventArgs.Empty);
                    Assert.Equal(1, wizard.SelectedTabPageIndex);
                    vetoOnName = false;

                    Host.Call(wizard.NextButton, "OnClick", System.EventArgs.Empty);
                    Host.Call(wizard.NextButton, "OnClick", System.EventArgs.Empty);
                    Assert.Equal(2, wizard.SelectedTabPageIndex);
                    Assert.Equal("Fertig", header.Text);

                    Host.Call(wizard.PreviousButton, "OnClick", System.EventArgs.Empty);
                    Assert.Equal(1, wizard.SelectedTabPageIndex);
                    Assert.Equal("Name", header.Text);
                }

                // A wizard form without a header panel still opens on its first page.
                var bare = new MyWizardTabControl { Dock = DockStyle.Fill };
                bare.TabPages.Add(new MyWizardTabPage { Text = "Layout" });
                using (var form = new Form { ClientSize = new Size(600, 400) })
                {
                    form.Controls.Add(bare);
                    form.Controls.Add(new MyWizardFooterPanelControl { Dock = DockStyle.Bottom });
                    form.Show();
                    Application.DoEvents();
                    Assert.Equal(0, bare.SelectedTabPageIndex);
                }
            });
        }
    }
}
