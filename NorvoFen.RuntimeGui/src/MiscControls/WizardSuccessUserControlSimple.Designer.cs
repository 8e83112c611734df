using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SolsaRel.Skinning.CustomLabelEdit;
using SolsaRel.Skinning.CustomPictureBox;
using SolsaRel.Skinning.CustomUserControl;

namespace NorvoFen.RuntimeGui.MiscControls;

public partial class WizardSuccessUserControlSimple
{
    /// <summary>
    ///     Required designer variable.
    /// </summary>
    private IContainer components = null;

    private MyLabelControl statusLabel;
    private MySimpleSvgPictureControl pictureBox1;

    /// <summary>
    ///     Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) components.Dispose();
        base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    ///     Required method for Designer support - do not modify
    ///     the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        var resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardSuccessUserControlSimple));
        statusLabel = new MyLabelControl();
        pictureBox1 = new SolsaRel.Skinning.CustomPictureBox.MySimpleSvgPictureControl();
        SuspendLayout();
        // 
        // statusLabel
        // 
        statusLabel.AllowHtmlString = true;
        statusLabel.Anchor = (AnchorStyles)(AnchorStyles.Left | AnchorStyles.Right);
        statusLabel.Appearance.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Pixel);
        statusLabel.Appearance.ForeColor = Color.FromArgb(79, 79, 79);
        statusLabel.Appearance.Options.UseFont = true;
        statusLabel.Appearance.Options.UseForeColor = true;
        statusLabel.Appearance.Options.UseTextOptions = true;
        statusLabel.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
        statusLabel.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
        statusLabel.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
        statusLabel.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
        statusLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
        statusLabel.IsGrayed = false;
        statusLabel.Location = new Point(3, 164);
        statusLabel.Name = "statusLabel";
        statusLabel.Size = new Size(210, 111);
        statusLabel.TabIndex = 4;
        statusLabel.Text = "Erfolg!";
        statusLabel.Visible = false;
        statusLabel.HyperlinkClick += statusLabel_HyperlinkClick;
        // 
        // pictureBox1
        // 
        pictureBox1.Anchor = AnchorStyles.None;
        pictureBox1.DrawImageSize = new Size(96, 96);
        pictureBox1.ImageBackColor = Color.FromArgb(250, 250, 250);
        pictureBox1.ImageForeColor = Color.FromArgb(106, 106, 106);
        pictureBox1.Location = new Point(60, 40);
        pictureBox1.Name = "pictureBox1";
        pictureBox1.Size = new Size(96, 96);
        pictureBox1.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("pictureBox1.SvgImage");
        pictureBox1.TabIndex = 7;
        pictureBox1.Text = "mySimpleSvgPictureControl1";
        // 
        // WizardSuccessUserControlSimple
        // 
        Appearance.BackColor = Color.Transparent;
        Appearance.Font = new Font("Segoe UI", 13F, FontStyle.Regular, GraphicsUnit.Pixel);
        Appearance.ForeColor = Color.FromArgb(54, 59, 67);
        Appearance.Options.UseBackColor = true;
        Appearance.Options.UseFont = true;
        Appearance.Options.UseForeColor = true;
        AutoScaleMode = AutoScaleMode.None;
        Controls.Add(pictureBox1);
        Controls.Add(statusLabel);
        Name = "WizardSuccessUserControlSimple";
        Size = new Size(216, 223);
        Load += WizardProgressUserControlEx_Load;
        ResumeLayout(false);
        PerformLayout();
    }
    #endregion
}
