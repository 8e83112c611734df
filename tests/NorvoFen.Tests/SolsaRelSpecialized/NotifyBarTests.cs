using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SolsaRel.Skinning.CustomButton.Normal;
using SolsaRel.Specialized.NotifyBar;
using NorvoFen.Tests.SolsaRel;
using Xunit;

namespace NorvoFen.Tests.SolsaRelSpecialized
{
    [Collection(UiThread.Collection)]
    public class NotifyBarTests
    {
        [Fact]
        public void TheBarPushesTheControlBelowDownAndItsButtonClosesIt()
        {
            var panel = new Panel { Size = new Size(500, 300) };
            var content = new TextBox { Location = new Point(0, 0), Width = 400 };
            panel.Controls.Add(content);
            Host.Show(panel, new Size(520, 320), form =>
            {
                var clicked = false;
                var bar = NotifyBarController.ShowNotificationBar(
                    new NotifyBarLocationInformation
                    {
                        ParentControl = panel,
                        DockTop = true,
                        ControlBelowBehaviour = ControlBelowBehaviour.Move
                    }.AddControlBelow(content),
                    new NotifyBarContentInformation
                    {
                        Icon = NotifyBarIcon.Success,
                        Text = "Die Website wurde veröffentlicht.",
                        Button1Title = "Anzeigen",
                        Button1Click = (sender, args) => { clicked = true; args.WantCloseNotifyBar = true; }
                    });
                Application.DoEvents();

                Assert.Same(panel, bar.Parent);
                Assert.Equal(bar.Height, content.Top);

                bar.Controls.OfType<MySimpleButton>().Single(b => b.Text == "Anzeigen").PerformClick();
                Assert.True(clicked);
                Assert.DoesNotContain(bar, panel.Controls.Cast<Control>());
                Assert.Equal(0, content.Top);
            });
        }
    }
}
