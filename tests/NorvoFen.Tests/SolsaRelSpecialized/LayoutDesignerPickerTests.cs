using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.Configuration;
using SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.Frontend;
using NorvoFen.Tests.SolsaRel;
using Xunit;

namespace NorvoFen.Tests.SolsaRelSpecialized
{
    [Collection(UiThread.Collection)]
    public class LayoutDesignerPickerTests
    {
        [Fact]
        public void ClickingALayoutSelectsItUnlessTheChangeIsCancelled()
        {
            var picker = new CombinedLargeLayoutSelectionControl { Width = 700 };
            Host.Show(picker, new Size(720, 260), form =>
            {
                var first = new BaseLayoutInfo { Text = "Eins" };
                var second = new BaseLayoutInfo { Text = "Zwei" };
                var third = new BaseLayoutInfo { Text = "Drei" };
                picker.AddLayouts(first, second, third);
                var cancel = false;
                var changedTo = -1;
                picker.SelectedLayoutChanging += (s, e) => e.Cancel = cancel;
                picker.SelectedLayoutChanged += (s, e) => changedTo = e.SelectedIndex;

                // Three blocks, 4 pixels apart, fill the width less 4 + 4 pixels; the first starts at x 8.
                var root = picker.Controls[0];
                var block = (root.Width - 16) / 3;
                Host.Mouse(root, "OnMouseClick", 8 + block + 4 + block / 2, root.Height / 2);
                Assert.Same(second, picker.GetSelectedLayout());
                Assert.Equal(1, changedTo);

                cancel = true;
                Host.Mouse(root, "OnMouseClick", 8 + 2 * (block + 4) + block / 2, root.Height / 2);
                Assert.Same(second, picker.GetSelectedLayout());

                // The strip takes the Right key itself, so the dialog does not move the focus on.
                cancel = false;
                Assert.True((bool)typeof(Control).GetMethod("ProcessCmdKey", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(root, new object[] { new Message(), Keys.Right }));
                Assert.Same(third, picker.GetSelectedLayout());

                picker.RemoveSelection();
                Assert.Null(picker.GetSelectedLayout());
            });
        }
    }
}
