using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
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
                var edit = new FolderPathBreadCrumbControl { Width = 400 };
                Host.Show(edit, new Size(420, 60), form =>
                {
                    var start = edit.RootNode;
                    Assert.Equal(new[] { "Desktop", "Windows", "Programme" }, edit.QueryChildNodes(start).Select(n => n.Caption));

                    var folder = new BreadCrumbNode("breadcrumb", root, true);
                    var subNodes = edit.QueryChildNodes(folder);
                    Assert.Equal(80, subNodes.Count);
                    Assert.All(subNodes, n => Assert.StartsWith("Ordner", n.Caption));

                    // A node captioned like the root, in any case, lists the known folders again.
                    Assert.Equal(3, edit.QueryChildNodes(new BreadCrumbNode("START", root, true)).Count);

                    var typed = Path.Combine(root, "Ordner007");
                    edit.Text = typed;
                    Host.Call(edit, "OnKeyDown", new KeyEventArgs(Keys.Enter));
                    Assert.Equal(typed, edit.Path);
                    Assert.Contains(edit.Properties.History, h => h.Path == typed);
                });
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
