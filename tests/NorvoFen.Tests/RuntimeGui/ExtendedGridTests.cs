using System.Collections.Generic;
using System.IO;
using System.Linq;
using DevExpress.XtraGrid;
using NorvoFen.RuntimeGui.ExtendedGrid;
using NorvoFen.Tests.SolsaRel;
using Xunit;

namespace NorvoFen.Tests.RuntimeGui
{
    [Collection(UiThread.Collection)]
    public class ExtendedGridTests
    {
        public class Entry
        {
            public string Name { get; set; }
            public int Position { get; set; }
        }

        private static string order(ExtendedGridView view) =>
            string.Concat(Enumerable.Range(0, view.RowCount).Select(i => ((Entry)view.GetRow(view.GetRowHandle(i))).Name));

        [Fact]
        public void RowsMoveUpAndDownByTheirPositionField()
        {
            var entries = new List<Entry> { new Entry { Name = "A" }, new Entry { Name = "B" }, new Entry { Name = "C", Position = 7 } };
            UiThread.Run(() =>
            {
                var view = new ExtendedGridView();
                using (var grid = new GridControl { MainView = view, DataSource = entries })
                {
                    view.EnableSorting("position");
                    // Equal positions are made distinct in the shown order; a larger one is kept.
                    Assert.Equal(new[] { 0, 1, 7 }, entries.Select(e => e.Position));

                    view.MoveRowUpByOne(2);
                    Assert.Equal("ACB", order(view));
                    // The first row moved up changes place with the last.
                    view.MoveRowUpByOne(0);
                    Assert.Equal("BCA", order(view));
                    view.MoveRowDownByOne(2);
                    Assert.Equal("BAC", order(view));
                }
            });
        }

        [Fact]
        public void TheFilterSerializerSavesAndLoadsOnlyTheFilter()
        {
            UiThread.Run(() =>
            {
                var saved = new MemoryStream();
                var view = new ExtendedGridView { ActiveFilterString = "[Name] = 'A'", ActiveFilterEnabled = false };
                new DXFilterSerializer().SerializeObject(view, saved, "NorvoFen");

                var loaded = new ExtendedGridView();
                new DXFilterSerializer().DeserializeObject(loaded, new MemoryStream(saved.ToArray()), "NorvoFen");
                Assert.Equal("[Name] = 'A'", loaded.ActiveFilterString);
                Assert.False(loaded.ActiveFilterEnabled);
                Assert.DoesNotContain("FocusedRowHandle", System.Text.Encoding.UTF8.GetString(saved.ToArray()));
            });
        }
    }
}
