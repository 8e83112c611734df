/*
 * Shows a success picture with an optional HTML-capable message, and centres the picture
 * vertically when there is no message. PutInto replaces a parent's children with one instance that
 * fills it. ChangeText later switches between the message layout, which uses the designer's
 * picture top, and the centred layout.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using SolsaRel;
using SolsaRel.Skinning.CustomLabelEdit;
using SolsaRel.Skinning.CustomUserControl;

namespace NorvoFen.RuntimeGui.MiscControls;

public partial class WizardSuccessUserControlSimple : DevExpressXtraUserControlBase
{
  /// <summary>
  /// Designer picture top, restored whenever a message is shown.
  /// </summary>
  private readonly int _initialPictureBoxTop;

  public WizardSuccessUserControlSimple()
  {
    InitializeComponent();

    BackColor = Color.Transparent;
    _initialPictureBoxTop = pictureBox1.Top;
  }

  public static WizardSuccessUserControlSimple PutInto(Control parent, string? text = null)
  {
    var ctrl = new WizardSuccessUserControlSimple { Dock = DockStyle.Fill };

    if (text != null)
    {
      ctrl.Text = text.Trim();
      ctrl.statusLabel.Visible = true;
    }

    parent.Controls.Clear();
    parent.Controls.Add(ctrl);

    // With null text the label stays hidden but keeps its non-empty designer text, so the picture
    // is not centred. Blank text centres it, e.g. (223 - 96) / 2 = 63.
    if (string.IsNullOrWhiteSpace(ctrl.Text))
    {
      ctrl.statusLabel.Visible = false;
      ctrl.pictureBox1.Top = (ctrl.Height - ctrl.pictureBox1.Height) / 2;
    }

    return ctrl;
  }

  public void ChangeText(string? text)
  {
    if (text == null) text = string.Empty;

    // Whitespace-only text is not empty here, so it takes the else branch and is stored trimmed to
    // empty with the label shown.
    if (string.IsNullOrEmpty(text))
    {
      statusLabel.Visible = false;
      pictureBox1.Top = (Height - pictureBox1.Height) / 2;
    }
    else
    {
      statusLabel.Text = text.Trim();
      statusLabel.Visible = true;
      pictureBox1.Top = _initialPictureBoxTop;
    }
  }

  [Browsable(false)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public override Color BackColor
  {
    get => Color.Transparent;
    set => base.BackColor = Color.Transparent;
  }

  public override string Text
  {
    get => statusLabel.Text;
    // Unlike ChangeText, this does not change label visibility or the picture's position.
    set => statusLabel.Text = value;
  }

  public string StatusText
  {
    get => statusLabel.Text;
    set => statusLabel.Text = value;
  }


  private void WizardProgressUserControlEx_Load(object? sender, EventArgs e)
  {
  }

  public event EventHandler<HyperlinkClickEventArgs>? LinkClicked;

  public void ShowProgressBar()
  {
    pictureBox1.Visible = true;
    statusLabel.Visible = true;
  }

  public void HideProgressBar()
  {
    pictureBox1.Visible = false;
    statusLabel.Visible = false;
  }

  /// <summary>
  /// Re-raises the label's link clicks with this control as the sender.
  /// </summary>
  private void statusLabel_HyperlinkClick(object sender, HyperlinkClickEventArgs e)
  {
    LinkClicked?.Invoke(this, e);
  }
}
