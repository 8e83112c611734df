using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SolsaRel.Skinning.CustomButton.Normal;
using SolsaRel.Skinning.CustomLabelEdit;
using SolsaRel.Specialized.MessageBox;
using Xunit;

namespace NorvoFen.Tests.SolsaRel
{
    [Collection(UiThread.Collection)]
    public class MyMessageBoxTests
    {
        private static MyMessageBoxTemplateForm openBox()
        {
            return Application.OpenForms.OfType<MyMessageBoxTemplateForm>().Single();
        }

        [Fact]
        public void MessageBoxShow_ShowsTheTextAndReturnsTheClickedButton()
        {
            string shownText = null, shownCaption = null;
            string[] buttonTexts = null;
            DialogResult result = DialogResult.None;

            UiThread.Run(() =>
            {
                UiThread.After(300, () =>
                {
                    var box = openBox();
                    shownCaption = box.Text;
                    shownText = box.Controls.OfType<MyLabelControl>().Single().Text;
                    var buttons = box.Controls.OfType<Control>().SelectMany(c => c.Controls.OfType<MySimpleButton>()).ToList();
                    buttonTexts = buttons.Select(b => b.Text).ToArray();
                    buttons.Single(b => b.Text == "&Nein").PerformClick();
                });

                // As 027's MainHost calls it.
                result = MyMessageBox.MessageBoxShow(new MyMessageBoxInformation
                {
                    Owner = null,
                    Text = "Die Datei ist gesperrt.",
                    Caption = "NorvoFen",
                    Buttons = MessageBoxButtons.YesNoCancel,
                    Icon = MessageBoxIcon.Warning
                });
            });

            Assert.Equal("Die Datei ist gesperrt.", shownText);
            Assert.Equal("NorvoFen", shownCaption);
            Assert.Equal(new[] { "&Ja", "&Nein", "&Abbrechen" }, buttonTexts);
            Assert.Equal(DialogResult.No, result);
        }

        [Fact]
        public void MessageBoxShow_AButtonsKeyLetterClicksIt()
        {
            DialogResult result = DialogResult.None;

            UiThread.Run(() =>
            {
                UiThread.After(300, () =>
                {
                    var box = openBox();
                    // "W" is the key of "&Wiederholen" (Retry).
                    typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(box, new object[] { new KeyEventArgs(Keys.W) });
                });

                result = MyMessageBox.MessageBoxShow(new MyMessageBoxInformation
                {
                    Text = "Verbindung fehlgeschlagen.",
                    Caption = "NorvoFen",
                    Buttons = MessageBoxButtons.RetryCancel,
                    Icon = MessageBoxIcon.Error
                });
            });

            Assert.Equal(DialogResult.Retry, result);
        }
    }
}
