using System.Drawing;
using System.Windows.Forms;
using MyLabelControl = SolsaRel.Skinning.CustomLabelEdit.MyLabelControl;
using MyLoadingLightBigPictureBox = SolsaRel.Skinning.CustomPictureBox.MyLoadingLightBigPictureBox;

namespace NorvoFen.RuntimeGui.MiscControls;

public partial class WizardProgressUserControlSimple
{
  #region Component Designer generated code

  /// <summary>
  ///     Required method for Designer support - do not modify
  ///     the contents of this method with the code editor.
  /// </summary>
  private void InitializeComponent()
  {
    statusLabel = new MyLabelControl();
    myLoadingBigPictureBox1 = new MyLoadingLightBigPictureBox();
    ((System.ComponentModel.ISupportInitialize)myLoadingBigPictureBox1).BeginInit();
    SuspendLayout();
    // 
    // statusLabel
    // 
    statusLabel.Anchor = (AnchorStyles)(AnchorStyles.Left | AnchorStyles.Right);
    statusLabel.Appearance.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Pixel);
    statusLabel.Appearance.ForeColor = Color.FromArgb(54, 59, 67);
    statusLabel.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
    statusLabel.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
    statusLabel.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
    statusLabel.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
    statusLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
    statusLabel.IsGrayed = false;
    statusLabel.Location = new Point(3, 129);
    statusLabel.Name = "statusLabel";
    statusLabel.Size = new Size(203, 19);
    statusLabel.TabIndex = 4;
    statusLabel.Text = "Bitte warten Sie";
    // 
    // myLoadingBigPictureBox1
    // 
    myLoadingBigPictureBox1.Anchor = AnchorStyles.None;
    myLoadingBigPictureBox1.Location = new Point(56, 5);
    myLoadingBigPictureBox1.Name = "myLoadingBigPictureBox1";
    myLoadingBigPictureBox1.Size = new Size(96, 96);
    myLoadingBigPictureBox1.TabIndex = 5;
    myLoadingBigPictureBox1.TabStop = false;
    // 
    // WizardProgressUserControlSimple
    // 
    Appearance.BackColor = Color.Transparent;
    Appearance.Font = new Font("Segoe UI", 13F, FontStyle.Regular, GraphicsUnit.Pixel);
    Appearance.ForeColor = Color.FromArgb(54, 59, 67);
    Appearance.Options.UseBackColor = true;
    Appearance.Options.UseFont = true;
    Appearance.Options.UseForeColor = true;
    AutoScaleMode = AutoScaleMode.None;
    Controls.Add(myLoadingBigPictureBox1);
    Controls.Add(statusLabel);
    Name = "WizardProgressUserControlSimple";
    Size = new Size(209, 153);
    Load += WizardProgressUserControlEx_Load;
    ((System.ComponentModel.ISupportInitialize)myLoadingBigPictureBox1).EndInit();
    ResumeLayout(false);
    PerformLayout();
  }

  #endregion

  private MyLabelControl statusLabel;
  private MyLoadingLightBigPictureBox myLoadingBigPictureBox1;

  /// <summary>
  ///     Required designer variable.
  /// </summary>
  private System.ComponentModel.IContainer components = null;

  /// <summary>
  ///     Clean up any resources being used.
  /// </summary>
  /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
  protected override void Dispose(bool disposing)
  {
    if (disposing && components != null) components.Dispose();
    base.Dispose(disposing);
  }
}
