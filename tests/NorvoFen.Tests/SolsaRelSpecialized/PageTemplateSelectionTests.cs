using System;
using System.Drawing;
using System.Linq;
using SolsaRel.Specialized.PageTemplateSelection;
using SolsaRel.Specialized.PageTemplateSelection.Button;
using NorvoFen.Tests.SolsaRel;
using Xunit;

namespace NorvoFen.Tests.SolsaRelSpecialized
{
    [Collection(UiThread.Collection)]
    public class PageTemplateSelectionTests
    {
        [Fact]
        public void ClickingATemplateSelectsItAloneAndATagSelectsItsTemplate()
        {
            var elements = new[] { "Leer", "Text", "Galerie" }.Select(t => new PageTemplateElement { Text = t, Tag = t }).ToArray();
            var strip = new PageTemplateSelectionControl { Width = 500 };
            Host.Show(strip, new Size(520, 80), form =>
            {
                strip.Initialize(elements);
                var buttons = strip.Controls.OfType<PageTemplateButton>().ToArray();
                Assert.Equal(3, buttons.Length);
                Assert.Same(elements[0], strip.GetSelectedElement());
                var changes = 0;
                strip.SelectedIndexChanged += (s, e) => changes++;

                Host.Call(buttons[2], "OnClick", EventArgs.Empty);
                Assert.Equal(2, strip.SelectedIndex);
                Assert.Equal(1, changes);
                Assert.Same(elements[2], strip.GetSelectedElement());
                Assert.Equal(new[] { false, false, true }, buttons.Select(b => b.Checked));

                strip.SelectByTag(elements[1].Tag);
                Assert.Same(elements[1], strip.GetSelectedElement());
                Assert.Equal(new[] { false, true, false }, buttons.Select(b => b.Checked));
            });
        }
    }
}
