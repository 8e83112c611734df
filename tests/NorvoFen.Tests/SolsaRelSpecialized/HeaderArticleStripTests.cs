using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SolsaRel.Specialized.HeaderArticle.TopSelection.Configuration;
using SolsaRel.Specialized.HeaderArticle.TopSelection.Frontend;
using NorvoFen.Tests.SolsaRel;
using Xunit;

namespace NorvoFen.Tests.SolsaRelSpecialized
{
    [Collection(UiThread.Collection)]
    public class HeaderArticleStripTests
    {
        [Fact]
        public void AHeaderItemDroppedAfterAnotherMovesThere()
        {
            var strip = new CombinedTopSelectionSelectionControl { Width = 600 };
            Host.Show(strip, new Size(640, 140), form =>
            {
                // Before any items: no selection, and keys are ignored.
                Assert.Null(strip.GetSelectedHeaderItem());
                Host.Call(strip.Controls[0], "OnKeyDown", new KeyEventArgs(Keys.Right));
                strip.AddItems(new BaseHeaderItemInfo { Tag = "A" }, new BaseHeaderItemInfo { Tag = "B" }, new BaseHeaderItemInfo { Tag = "C" });

                // Items are 100 wide, one pixel apart, from x 8: press on A, drop on C's right half.
                var root = strip.Controls[0];
                Host.Mouse(root, "OnMouseDown", 20, 10);
                var infos = (System.Array)root.GetType().GetField("_infos", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(root);
                var first = infos.GetValue(0);
                var unique = (string)first.GetType().GetProperty("Unique").GetValue(first);
                var drop = root.PointToScreen(new Point(8 + 2 * 101 + 90, 10));
                Host.Call(root, "OnDragDrop", new DragEventArgs(new DataObject(DataFormats.Text, unique), 0, drop.X, drop.Y,
                    DragDropEffects.Move, DragDropEffects.Move));

                Assert.Equal(new object[] { "B", "C", "A" }, strip.GetItems().Select(i => i.Tag).ToArray());
                Assert.Equal("A", strip.GetSelectedHeaderItem().Tag);

                // A click in the padding left of the first item leaves the selection alone.
                Host.Mouse(root, "OnMouseClick", 3, 10);
                Assert.Equal("A", strip.GetSelectedHeaderItem().Tag);

                // An item added to a new strip with AddItem alone is shown selected.
                var fresh = new CombinedTopSelectionSelectionControl { Width = 300, Top = 70 };
                form.Controls.Add(fresh);
                fresh.AddItem(new BaseHeaderItemInfo { Tag = "D" });
                Assert.Equal("D", fresh.GetSelectedHeaderItem().Tag);
            });
        }
    }
}
