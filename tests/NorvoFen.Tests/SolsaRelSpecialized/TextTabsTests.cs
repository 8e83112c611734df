using System.Drawing;
using System.Linq;
using SolsaRel.Specialized.ImageEditor.MainTabs;
using SolsaRel.Specialized.TextTabs;
using SolsaRel.Specialized.TextTabs.Button;
using NorvoFen.Tests.SolsaRel;
using Xunit;

namespace NorvoFen.Tests.SolsaRelSpecialized
{
    [Collection(UiThread.Collection)]
    public class TextTabsTests
    {
        [Fact]
        public void ClickingATabOfTheImageEditorSelectsIt()
        {
            var tabs = new TextTabsControlForImageEditor { Width = 400 };
            Host.Show(tabs, new Size(420, 60), form =>
            {
                var changes = 0;
                tabs.Initialize(new[]
                {
                    new TextTabElement { Text = "Zuschneiden", Tag = "crop" },
                    new TextTabElement { Text = "Effekte", Tag = "effects" },
                    new TextTabElement { Text = "Text", Tag = "text" }
                });
                tabs.SelectedIndexChanged += (s, e) => changes++;
                Assert.Equal(0, tabs.SelectedIndex);

                var buttons = tabs.Controls.OfType<TextTabButton>().ToArray();
                Assert.Equal(3, buttons.Length);
                buttons[2].PerformClick();

                Assert.Equal(2, tabs.SelectedIndex);
                Assert.Equal("text", tabs.GetSelectedElement().Tag);
                Assert.False(buttons[0].Checked);
                Assert.True(changes > 0);
                Assert.Equal(1, changes);
            });
        }
    }
}
