// 027's error dialog that MainHost shows for an unhandled exception (missing from the part): the message, its
// details in TextBoxForm, and the choice to go on or to quit (Abort).
using System;
using System.Windows.Forms;
using SolsaRel.Skinning.CustomButton.Normal;
using SolsaRel.Skinning.CustomForm;

namespace NorvoFen.Upgrading.MainConverter.ErrorHandling
{
  public class ErrorForm : DevExpressXtraFormBase
  {
    public ErrorForm(Exception exception)
    {
      Text = "Fehler";
      StartPosition = FormStartPosition.CenterParent;
      ClientSize = new System.Drawing.Size(480, 200);
      var messageLabel = new Label { Text = exception.Message, Dock = DockStyle.Fill, Padding = new Padding(12) };
      var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 44, FlowDirection = FlowDirection.RightToLeft };
      var quitButton = new MySimpleButton { Text = "Beenden", DialogResult = DialogResult.Abort };
      var continueButton = new MySimpleButton { Text = "Weiter", DialogResult = DialogResult.OK };
      var detailsButton = new MySimpleButton { Text = "Details…" };
      detailsButton.Click += (s, e) =>
      {
        using (var form = new TextBoxForm(exception.ToString(), "Fehlerdetails"))
        {
          form.ShowDialog(this);
        }
      };
      buttons.Controls.AddRange(new Control[] { quitButton, continueButton, detailsButton });
      Controls.Add(messageLabel);
      Controls.Add(buttons);
      AcceptButton = continueButton;
    }
  }
}
