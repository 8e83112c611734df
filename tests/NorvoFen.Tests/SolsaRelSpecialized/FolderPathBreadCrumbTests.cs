using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using SolsaRel.Skinning;
using SolsaRel.Skinning.CustomBreadCrumbEdit;
using SolsaRel.Specialized.FolderPathBreadCrumb;
using NorvoFen.Tests.SolsaRel;
using Xunit;

namespace NorvoFen.Tests.SolsaRelSpecialized
{
    [Collection(UiThread.Collection)]
    public class FolderPathBreadCrumbTests
    {
        [Fact]
        public void ExpandingNodesListsTheKnownFoldersAndAtMost80SubfoldersAndEnterTakesATypedPath()
        {
            var root = Path.Combine(Path.GetTempPath(), "breadcrumb-" + Guid.NewGuid().ToString("N"));
            for (var i = 0; i < 120; i++) Directory.CreateDirectory(Path.Combine(root, "Ordner" + i.ToString("000")));
            try
            {
                UiThread.Run(() =>
                {
                    // Made on the UI thread: out of design mode only there, the control hooks its node events.
                    var edit = new FolderPathBreadCrumbControl { Width = 400 };
                    using var form = new Form();
                    form.Controls.Add(edit);
                    form.Show();
                    // A node captioned like the root, in any case, lists the known folders.
                    var start = new BreadCrumbNode("START", "Start", true);
                    Assert.Equal(new[] { "Desktop", "Windows", "Programme" }, edit.QueryChildNodes(start).Select(n => n.Caption));

                    var folder = new BreadCrumbNode("breadcrumb", root, true);
                    var subNodes = edit.QueryChildNodes(folder);
                    Assert.Equal(80, subNodes.Count);
                    Assert.All(subNodes, n => Assert.StartsWith("Ordner", n.Caption));

                    var typed = Path.Combine(root, "Ordner007");
                    edit.Text = typed;
                    Host.Call(edit, "OnKeyDown", new KeyEventArgs(Keys.Enter));
                    Assert.Equal(typed, edit.Path);
                    Assert.Contains(edit.Properties.History, h => h.Path == typed);

                    // The current node under the mouse paints hot and selected at once.
                    Assert.Equal(SkinHelper.BreadCrumbNodeButtonForegroundColors.HoverSelected,
                        new MySkinBreadCrumbNodePainter().GetNodeForeColor(null, ObjectState.Hot | ObjectState.Selected));
                });
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
