using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SolsaRel.Specialized.LayoutDesigner;
using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.Configuration;
using NorvoFen.Tests.SolsaRel;
using Xunit;

namespace NorvoFen.Tests.SolsaRelSpecialized
{
    [Collection(UiThread.Collection)]
    public class LayoutDesignerVariantStripTests
    {
        [Fact]
        public void ClicksAndArrowKeysSelectVariantsAndAVetoKeepsTheSelection()
        {
            var strip = new LayoutDesignerVariantHorizontalSelectionControl { Width = 400, AllowKeyboard = true };
            var variants = new[] { new BaseVariantInfo { Text = "Blau" }, new BaseVariantInfo { Text = "Grün" }, new BaseVariantInfo { Text = "Rot" } };
            var changed = new List<int>();
            var rightClicked = -1;
            var veto = false;
            strip.SelectedVariantChanged += (s, e) => changed.Add(e.SelectedIndex);
            strip.SelectedVariantChanging += (s, e) => e.Cancel = veto;
            strip.RightClick += (s, e) => rightClicked = e.SelectedIndex;

            Host.Show(strip, new Size(420, 120), form =>
            {
                strip.AddVariants(variants);
                // The frames stand side by side, one pixel apart.
                var step = strip.MinimumSize.Width + 1;

                Host.Mouse(strip, "OnMouseClick", step + 3, 5);
                Assert.Same(variants[1], strip.GetSelectedVariant());

                Host.Mouse(strip, "OnMouseClick", 2 * step + 3, 5, MouseButtons.Right);
                Assert.Equal(2, rightClicked);
                Assert.Same(variants[2], strip.GetSelectedVariant());

                // Right from the last variant wraps to the first.
                Host.Call(strip, "OnKeyDown", new KeyEventArgs(Keys.Right));
                Assert.Same(variants[0], strip.GetSelectedVariant());

                veto = true;
                Host.Mouse(strip, "OnMouseClick", step + 3, 5);
                Assert.Same(variants[0], strip.GetSelectedVariant());
                Assert.Equal(new[] { 0, 1, 2, 0 }, changed);

                // A new list whose first selection is vetoed has nothing selected.
                strip.AddVariants(new BaseVariantInfo { Text = "Gelb" });
                Assert.Null(strip.GetSelectedVariant());
            });
        }
    }
}
