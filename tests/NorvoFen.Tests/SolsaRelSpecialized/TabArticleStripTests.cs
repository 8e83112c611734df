using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SolsaRel.Specialized.TabArticle.TopSelection.Configuration;
using SolsaRel.Specialized.TabArticle.TopSelection.Frontend;
using NorvoFen.Tests.SolsaRel;
using Xunit;

namespace NorvoFen.Tests.SolsaRelSpecialized
{
    [Collection(UiThread.Collection)]
    public class TabArticleStripTests
    {
        [Fact]
        public void TabsAreAddedSelectedAndReorderedByDragging()
        {
            var strip = new CombinedTopSelectionSelectionControl { Width = 600 };
            Host.Show(strip, new Size(640, 120), form =>
            {
                strip.AddItems(new BaseTabItemInfo { Text = "A" }, new BaseTabItemInfo { Text = "B" });
                strip.AddItem(new BaseTabItemInfo { Text = "C" });
                strip.SelectItemAt(1);
                Assert.Equal("B", strip.GetSelectedHeaderItem().Text);

                // Press on tab A (tabs are 100 wide, 12 apart, from x 8), then drop it on the right
                // half of tab C.
                var root = strip.Controls[0];
                Host.Mouse(root, "OnMouseDown", 20, 10);
                Assert.Equal("A", strip.GetSelectedHeaderItem().Text);

                var infos = (System.Array)root.GetType().GetField("_infos", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(root);
                var first = infos.GetValue(0);
                var unique = (string)first.GetType().GetProperty("Unique").GetValue(first);
                var drop = root.PointToScreen(new Point(8 + 2 * 112 + 90, 10));
                Host.Call(root, "OnDragDrop", new DragEventArgs(new DataObject(DataFormats.Text, unique), 0, drop.X, drop.Y,
                    DragDropEffects.Copy, DragDropEffects.Copy));

                Assert.Equal(new[] { "B", "C", "A" }, strip.GetItems().Select(i => i.Text).ToArray());
                Assert.Equal("A", strip.GetSelectedHeaderItem().Text);

                // Text dragged in from elsewhere over a tab and dropped there leaves the order.
                var outside = new DragEventArgs(new DataObject(DataFormats.Text, "fremd"), 0, drop.X, drop.Y,
                    DragDropEffects.Copy, DragDropEffects.Copy);
                Host.Call(root, "OnDragEnter", outside);
                Host.Call(root, "OnDragOver", outside);
                Host.Call(root, "OnDragLeave", System.EventArgs.Empty);
                Host.Call(root, "OnDragDrop", outside);
                Assert.Equal(new[] { "B", "C", "A" }, strip.GetItems().Select(i => i.Text).ToArray());

                // A tab added to a new strip with AddItem alone is shown selected.
                var fresh = new CombinedTopSelectionSelectionControl { Width = 300, Top = 60 };
                form.Controls.Add(fresh);
                fresh.AddItem(new BaseTabItemInfo { Text = "D" });
                Assert.Equal("D", fresh.GetSelectedHeaderItem().Text);
            });
        }
    }
}
