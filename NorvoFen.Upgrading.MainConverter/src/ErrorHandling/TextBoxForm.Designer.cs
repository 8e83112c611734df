namespace NorvoFen.Upgrading.MainConverter.ErrorHandling
{
  partial class TextBoxForm
  {
    private System.ComponentModel.IContainer components;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.panelControl1 = new SolsaRel.Skinning.CustomPanel.MyPanelControl();
      this.textTextBox = new SolsaRel.Skinning.CustomMemoEdit.MyMemoEdit();
      this.button1 = new SolsaRel.Skinning.CustomButton.Normal.MySimpleButton();
      this.formBottomPanel1 = new SolsaRel.Skinning.CustomForm.FormBottomPanel();
      ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
      this.panelControl1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.textTextBox.Properties)).BeginInit();
      this.formBottomPanel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // panelControl1
      // 
      this.panelControl1.Appearance.BackColor = System.Drawing.Color.Transparent;
      this.panelControl1.Appearance.Options.UseBackColor = true;
      this.panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      this.panelControl1.Controls.Add(this.textTextBox);
      this.panelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panelControl1.Location = new System.Drawing.Point(0, 0);
      this.panelControl1.Name = "panelControl1";
      this.panelControl1.Padding = new System.Windows.Forms.Padding(16);
      this.panelControl1.Size = new System.Drawing.Size(441, 394);
      this.panelControl1.TabIndex = 1;
      // 
      // textTextBox
      // 
      this.textTextBox.CueText = null;
      this.textTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
      this.textTextBox.EditValue = "";
      this.textTextBox.Location = new System.Drawing.Point(16, 16);
      this.textTextBox.Name = "textTextBox";
      this.textTextBox.Properties.Appearance.BackColor = System.Drawing.SystemColors.Window;
      this.textTextBox.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
      this.textTextBox.Properties.Appearance.Options.UseBackColor = true;
      this.textTextBox.Properties.Appearance.Options.UseFont = true;
      this.textTextBox.Properties.AppearanceDisabled.ForeColor = System.Drawing.Color.FromArgb(189, 191, 193);
      this.textTextBox.Properties.AppearanceDisabled.Options.UseForeColor = true;
      this.textTextBox.Properties.HideSelection = false;
      this.textTextBox.Properties.MaxLength = 2147483640;
      this.textTextBox.Properties.NullValuePrompt = null;
      this.textTextBox.Properties.ReadOnly = true;
      this.textTextBox.Size = new System.Drawing.Size(409, 362);
      this.textTextBox.TabIndex = 0;
      this.textTextBox.UseOptimizedRendering = true;
      this.textTextBox.EditValueChanged += new System.EventHandler(this.textBox1_TextChanged);
      this.textTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox1_KeyDown);
      // 
      // button1
      // 
      this.button1.AllowGlyphSkinning = DevExpress.Utils.DefaultBoolean.True;
      this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.button1.Appearance.Font = new System.Drawing.Font("Segoe UI Semibold", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
      this.button1.Appearance.Options.UseFont = true;
      this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.button1.InternalCaptionOffset = new System.Drawing.Point(0, 0);
      this.button1.InternalImageOffset = new System.Drawing.Point(0, 0);
      this.button1.Location = new System.Drawing.Point(334, 8);
      this.button1.Name = "button1";
      this.button1.Size = new System.Drawing.Size(93, 28);
      this.button1.TabIndex = 0;
      this.button1.Text = "Schließen";
      this.button1.WantDrawFocusRectangle = true;
      // 
      // formBottomPanel1
      // 
      this.formBottomPanel1.Controls.Add(this.button1);
      this.formBottomPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.formBottomPanel1.Font = new System.Drawing.Font("Segoe UI", 17F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
      this.formBottomPanel1.Location = new System.Drawing.Point(0, 394);
      this.formBottomPanel1.Name = "formBottomPanel1";
      this.formBottomPanel1.Size = new System.Drawing.Size(441, 44);
      this.formBottomPanel1.TabIndex = 0;
      // 
      // TextBoxForm
      // 
      this.AcceptButton = this.button1;
      this.Appearance.BackColor = System.Drawing.Color.FromArgb(247, 247, 247);
      this.Appearance.ForeColor = System.Drawing.Color.FromArgb(54, 59, 67);
      this.Appearance.Options.UseBackColor = true;
      this.Appearance.Options.UseFont = true;
      this.Appearance.Options.UseForeColor = true;
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.CancelButton = this.button1;
      this.ClientSize = new System.Drawing.Size(441, 438);
      this.Controls.Add(this.panelControl1);
      this.Controls.Add(this.formBottomPanel1);
      this.Font = new System.Drawing.Font("Segoe UI", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(457, 474);
      this.Name = "TextBoxForm";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Text";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TextBoxForm_FormClosing);
      this.Load += new System.EventHandler(this.TextBoxForm_Load);
      ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
      this.panelControl1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.textTextBox.Properties)).EndInit();
      this.formBottomPanel1.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    private SolsaRel.Skinning.CustomPanel.MyPanelControl panelControl1;
    private SolsaRel.Skinning.CustomMemoEdit.MyMemoEdit textTextBox;
    private SolsaRel.Skinning.CustomButton.Normal.MySimpleButton button1;
    private SolsaRel.Skinning.CustomForm.FormBottomPanel formBottomPanel1;
  }
}
