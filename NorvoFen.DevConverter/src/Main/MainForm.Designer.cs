namespace NorvoFen.DevConverter.Main
{
	partial class MainForm
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button buttonBrowseDestination;
		private System.Windows.Forms.Button buttonBrowseSource;
		private System.Windows.Forms.Label destinationLabel;
		private System.Windows.Forms.Label sourceLabel;
		private System.Windows.Forms.TextBox destinationFolderPathTextBox;
		private System.Windows.Forms.TextBox sourceFolderPathTextBox;
		private System.Windows.Forms.TextBox logTextBox;
		private System.Windows.Forms.Button buttonConvert;
		private System.Windows.Forms.LinkLabel moreInfosLinkLabel;
		private System.ComponentModel.BackgroundWorker processingBackgroundWorker;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.panel1 = new System.Windows.Forms.Panel();
			this.moreInfosLinkLabel = new System.Windows.Forms.LinkLabel();
			this.logTextBox = new System.Windows.Forms.TextBox();
			this.buttonConvert = new System.Windows.Forms.Button();
			this.buttonBrowseDestination = new System.Windows.Forms.Button();
			this.buttonBrowseSource = new System.Windows.Forms.Button();
			this.destinationLabel = new System.Windows.Forms.Label();
			this.sourceLabel = new System.Windows.Forms.Label();
			this.destinationFolderPathTextBox = new System.Windows.Forms.TextBox();
			this.sourceFolderPathTextBox = new System.Windows.Forms.TextBox();
			this.processingBackgroundWorker = new System.ComponentModel.BackgroundWorker();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.moreInfosLinkLabel);
			this.panel1.Controls.Add(this.logTextBox);
			this.panel1.Controls.Add(this.buttonConvert);
			this.panel1.Controls.Add(this.buttonBrowseDestination);
			this.panel1.Controls.Add(this.buttonBrowseSource);
			this.panel1.Controls.Add(this.destinationLabel);
			this.panel1.Controls.Add(this.sourceLabel);
			this.panel1.Controls.Add(this.destinationFolderPathTextBox);
			this.panel1.Controls.Add(this.sourceFolderPathTextBox);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Margin = new System.Windows.Forms.Padding(4);
			this.panel1.Name = "panel1";
			this.panel1.Padding = new System.Windows.Forms.Padding(9);
			this.panel1.Size = new System.Drawing.Size(734, 661);
			this.panel1.TabIndex = 0;
			// 
			// moreInfosLinkLabel
			// 
			this.moreInfosLinkLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.moreInfosLinkLabel.AutoSize = true;
			this.moreInfosLinkLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.moreInfosLinkLabel.Location = new System.Drawing.Point(9, 633);
			this.moreInfosLinkLabel.Name = "moreInfosLinkLabel";
			this.moreInfosLinkLabel.Size = new System.Drawing.Size(90, 19);
			this.moreInfosLinkLabel.TabIndex = 8;
			this.moreInfosLinkLabel.TabStop = true;
			this.moreInfosLinkLabel.Text = "Weitere Infos";
			this.moreInfosLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.moreInfosLinkLabel_LinkClicked);
			// 
			// logTextBox
			// 
			this.logTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.logTextBox.BackColor = System.Drawing.SystemColors.Window;
			this.logTextBox.Location = new System.Drawing.Point(12, 261);
			this.logTextBox.Multiline = true;
			this.logTextBox.Name = "logTextBox";
			this.logTextBox.ReadOnly = true;
			this.logTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.logTextBox.Size = new System.Drawing.Size(710, 366);
			this.logTextBox.TabIndex = 7;
			this.logTextBox.TabStop = false;
			// 
			// buttonConvert
			// 
			this.buttonConvert.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.buttonConvert.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
			this.buttonConvert.Location = new System.Drawing.Point(304, 191);
			this.buttonConvert.Name = "buttonConvert";
			this.buttonConvert.Size = new System.Drawing.Size(126, 48);
			this.buttonConvert.TabIndex = 6;
			this.buttonConvert.Text = "&Konvertieren";
			this.buttonConvert.UseVisualStyleBackColor = true;
			this.buttonConvert.Click += new System.EventHandler(this.buttonConvert_Click);
			// 
			// buttonBrowseDestination
			// 
			this.buttonBrowseDestination.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonBrowseDestination.Location = new System.Drawing.Point(617, 144);
			this.buttonBrowseDestination.Name = "buttonBrowseDestination";
			this.buttonBrowseDestination.Size = new System.Drawing.Size(105, 28);
			this.buttonBrowseDestination.TabIndex = 5;
			this.buttonBrowseDestination.Text = "D&urchsuchen";
			this.buttonBrowseDestination.UseVisualStyleBackColor = true;
			this.buttonBrowseDestination.Click += new System.EventHandler(this.buttonBrowseDestination_Click);
			// 
			// buttonBrowseSource
			// 
			this.buttonBrowseSource.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonBrowseSource.Location = new System.Drawing.Point(617, 68);
			this.buttonBrowseSource.Name = "buttonBrowseSource";
			this.buttonBrowseSource.Size = new System.Drawing.Size(105, 28);
			this.buttonBrowseSource.TabIndex = 2;
			this.buttonBrowseSource.Text = "&Durchsuchen";
			this.buttonBrowseSource.UseVisualStyleBackColor = true;
			this.buttonBrowseSource.Click += new System.EventHandler(this.buttonBrowseSource_Click);
			// 
			// destinationLabel
			// 
			this.destinationLabel.AutoSize = true;
			this.destinationLabel.Location = new System.Drawing.Point(9, 94);
			this.destinationLabel.Name = "destinationLabel";
			this.destinationLabel.Size = new System.Drawing.Size(83, 19);
			this.destinationLabel.TabIndex = 3;
			this.destinationLabel.Text = "&Ziel-Ordner:";
			// 
			// sourceLabel
			// 
			this.sourceLabel.AutoSize = true;
			this.sourceLabel.Location = new System.Drawing.Point(9, 18);
			this.sourceLabel.Name = "sourceLabel";
			this.sourceLabel.Size = new System.Drawing.Size(143, 19);
			this.sourceLabel.TabIndex = 0;
			this.sourceLabel.Text = "&Quell-Projekt-Ordner:";
			// 
			// destinationFolderPathTextBox
			// 
			this.destinationFolderPathTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.destinationFolderPathTextBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
			this.destinationFolderPathTextBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystemDirectories;
			this.destinationFolderPathTextBox.Location = new System.Drawing.Point(12, 114);
			this.destinationFolderPathTextBox.Name = "destinationFolderPathTextBox";
			this.destinationFolderPathTextBox.Size = new System.Drawing.Size(710, 26);
			this.destinationFolderPathTextBox.TabIndex = 4;
			this.destinationFolderPathTextBox.TextChanged += new System.EventHandler(this.destinationFolderPathTextBox_TextChanged);
			// 
			// sourceFolderPathTextBox
			// 
			this.sourceFolderPathTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.sourceFolderPathTextBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
			this.sourceFolderPathTextBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystemDirectories;
			this.sourceFolderPathTextBox.Location = new System.Drawing.Point(12, 38);
			this.sourceFolderPathTextBox.Name = "sourceFolderPathTextBox";
			this.sourceFolderPathTextBox.Size = new System.Drawing.Size(710, 26);
			this.sourceFolderPathTextBox.TabIndex = 1;
			this.sourceFolderPathTextBox.TextChanged += new System.EventHandler(this.sourceFolderPathTextBox_TextChanged);
			// 
			// processingBackgroundWorker
			// 
			this.processingBackgroundWorker.WorkerReportsProgress = true;
			this.processingBackgroundWorker.WorkerSupportsCancellation = true;
			this.processingBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.processingBackgroundWorker_DoWork);
			this.processingBackgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.processingBackgroundWorker_ProgressChanged);
			this.processingBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.processingBackgroundWorker_RunWorkerCompleted);
			// 
			// MainForm
			// 
			this.AcceptButton = this.buttonConvert;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(734, 661);
			this.Controls.Add(this.panel1);
			this.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Margin = new System.Windows.Forms.Padding(4);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "NorvoFen Layout-Konverter 12.5";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion
	}
}
