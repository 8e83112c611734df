using System.Drawing;
using System.Windows.Forms;
using SolsaRel.Skinning.CustomTabControl;
using SolsaRel.Skinning.CustomWizardHandMade;
using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.Configuration;
using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.Frontend;
using SolsaRel.Specialized.NewWebsiteWizard.LargeControls;
using NorvoFen.Tests.SolsaRel;
using Xunit;

namespace NorvoFen.Tests.SolsaRelSpecialized
{
    [Collection(UiThread.Collection)]
    public class NewWebsiteWizardTests
    {
        [Fact]
        public void PickingALayoutVariantOnTheWizardPage()
        {
            UiThread.Run(() =>
            {
                var picker = new CombinedLargeLayoutSelectionControl { Dock = DockStyle.Fill };
                var wizard = new MyWizardTabControl { Dock = DockStyle.Fill };
                var layoutPage = new MyWizardTabPage { Text = "Layout" };
                var namePage = new MyWizardTabPage { Text = "Name" };
                var nameEdit = new MyWizardLargeTextEdit { Location = new Point(10, 10), Width = 300 };
                layoutPage.Controls.Add(picker);
                namePage.Controls.Add(nameEdit);
                wizard.TabPages.Add(layoutPage);
                wizard.TabPages.Add(namePage);

                var blue = new BaseVariantInfo { Text = "Blau", Color = Color.Blue };
                var green = new BaseVariantInfo { Text = "Grün", Color = Color.Green };
                var business = new BaseLayoutInfo { Text = "Business", VariantInfos = new[] { green } };
                picker.AddLayouts(new BaseLayoutInfo { Text = "Klassisch", VariantInfos = new[] { blue } }, business);

                using (var form = new Form { ClientSize = new Size(700, 500) })
                {
                    form.Controls.Add(wizard);
                    form.Controls.Add(new MyWizardTopHeaderPanelControl { Dock = DockStyle.Top });
                    form.Controls.Add(new MyWizardFooterPanelControl { Dock = DockStyle.Bottom });
                    form.Show();
                    Application.DoEvents();

                    // The blocks are 22 pixels apart; the variants are the bottom row of a block.
                    var root = picker.Controls[0];
                    var block = (root.Width - 22) / 2;
                    Host.Mouse(root, "OnMouseClick", block + 22 + 4, root.Height - 8);
                    Assert.Same(green, picker.GetSelectedVariant());
                    Assert.Same(business, picker.GetSelectedLayout());

                    // Next goes on to the name page.
                    Host.Call(wizard.NextButton, "OnClick", System.EventArgs.Empty);
                    Assert.Same(namePage, wizard.SelectedTabPage);
                }
            });
        }
    }
}
