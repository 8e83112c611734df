using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NorvoFen.RuntimeGui.MiscControls;
using NorvoFen.Tests.SolsaRel;
using Xunit;

namespace NorvoFen.Tests.RuntimeGui
{
    [Collection(UiThread.Collection)]
    public class WizardPageTests
    {
        private static T field<T>(object control, string name) =>
            (T)control.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(control);

        [Fact]
        public void TheProgressPageHidesAnEmptyStatusAndTheSuccessPageTakesOverItsParent()
        {
            UiThread.Run(() =>
            {
                using (var form = new Form { ClientSize = new Size(500, 300) })
                {
                    var page = new Panel { Dock = DockStyle.Fill };
                    page.Controls.Add(new Button());
                    form.Controls.Add(page);
                    form.Show();

                    var progress = new WizardProgressUserControlSimple();
                    page.Controls.Add(progress);
                    var image = field<Control>(progress, "myLoadingBigPictureBox1");
                    var label = field<Control>(progress, "statusLabel");
                    progress.StatusText = "Projekt wird angelegt...";
                    var top = image.Top;
                    Assert.True(label.Visible);

                    // An empty status hides the label and moves the image down, once; a text brings both back.
                    progress.StatusText = "";
                    progress.StatusText = " ";
                    Assert.False(label.Visible);
                    Assert.True(image.Top > top);
                    progress.StatusText = "Fast fertig";
                    Assert.True(label.Visible);
                    Assert.Equal(top, image.Top);

                    var success = WizardSuccessUserControlSimple.PutInto(page, "  Ihr Projekt ist fertig.  ");
                    Assert.Same(success, Assert.Single(page.Controls.Cast<Control>()));
                    Assert.Equal("Ihr Projekt ist fertig.", success.Text);
                    Assert.True(field<Control>(success, "statusLabel").Visible);

                    success.ChangeText("");
                    Assert.False(field<Control>(success, "statusLabel").Visible);
                }
            });
        }
    }
}
