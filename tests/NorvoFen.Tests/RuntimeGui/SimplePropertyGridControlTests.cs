using System.Drawing;
using System.Windows.Forms;
using NorvoFen.RuntimeGui.UI;
using NorvoFen.Tests.SolsaRel;
using Xunit;

namespace NorvoFen.Tests.RuntimeGui
{
    [Collection(UiThread.Collection)]
    public class SimplePropertyGridControlTests
    {
        [Fact]
        public void TheGridOpensWithItsImageAndKeepsOneRowForEachNameIgnoringCase()
        {
            UiThread.Run(() =>
            {
                using (var form = new Form { ClientSize = new Size(420, 140) })
                {
                    // The constructor reads the row image from the control's own resources.
                    var grid = new SimplePropertyGridControl { Dock = DockStyle.Fill };
                    form.Controls.Add(grid);
                    form.Show();

                    grid["Name"] = "Startseite";
                    grid["Datei"] = "index.html";
                    grid["NAME"] = "Home";
                    Application.DoEvents();

                    Assert.Equal(2, grid.Items.Count);
                    Assert.Equal("Home", grid["name"]);
                    Assert.Null(grid["Titel"]);
                    Assert.Equal(new Size(16, 16), grid.SmallImageList.Images[grid.Items[1].ImageIndex].Size);
                    // The two columns share the width half and half.
                    Assert.Equal(grid.Columns[0].Width, grid.Columns[1].Width);
                }
            });
        }
    }
}
