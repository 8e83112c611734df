/*
 * A tab control is turned into a wizard. When it is created, it hides its tab headers and borders.
 * When its form loads, it finds the header and footer panels that share its parent, wires the
 * footer's four buttons to its own handlers and sets them as the form's accept and cancel buttons.
 * Next and Previous clicks raise public events first. If no handler changed the page, the control
 * steps one page itself. The header text follows the selected page. The button properties and
 * ResetButtons read the footer, so they need that connection first.
 */
#pragma warning disable 1591

namespace SolsaRel.Skinning.CustomWizardHandMade {
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Windows.Forms;
	using DevExpress.LookAndFeel;
	using DevExpress.Utils;
	using DevExpress.XtraEditors;
	using DevExpress.XtraEditors.Controls;
	using DevExpress.XtraEditors.ViewInfo;
	using DevExpress.XtraTab;
	using DevExpress.XtraTab.ViewInfo;
	using SolsaRel.Skinning.CustomButton.Normal;

	public class MyWizardTabControl : XtraTabControl
	{
		/// <summary>
		/// Set once a form is found, so the Load handler is attached only once. Later parent
		/// changes do not attach it again.
		/// </summary>
		bool _autoConnected;

		/// <summary>
		/// Set by OnSelectedPageChanging when a page change is cancelled. It is cleared at the
		/// start of each Next click, so only a cancel during that click stops the automatic step.
		/// </summary>
		bool _cancelNext;
		MyWizardFooterPanelControl _footer;
		MyWizardTopHeaderPanelControl _header;
		bool _ignoreSelectionChange = false;
		public MyWizardTabControl() {
			InitializeComponent();
		}

		/// <summary>
		/// These four accessors pass through to the footer's buttons. They are hidden from the
		/// designer, so they are only usable at runtime after the footer is connected.
		/// </summary>
		[Browsable(false),
		 EditorBrowsable(EditorBrowsableState.Never),
		 DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public CustomButton.Normal.MySimpleButton PreviousButton {
			get {
				return _footer.PreviousButton;
			}
		}

		[Browsable(false),
		 EditorBrowsable(EditorBrowsableState.Never),
		 DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public CustomButton.Normal.MySimpleButton NextButton {
			get {
				return _footer.NextButton;
			}
		}

		[Browsable(false),
		 EditorBrowsable(EditorBrowsableState.Never),
		 DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public CustomButton.Normal.MySimpleButton FinishButton {
			get {
				return _footer.FinishButton;
			}
		}
		[Browsable(false),
		 EditorBrowsable(EditorBrowsableState.Never),
		 DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public CustomButton.Normal.MySimpleButton CancelButton {
			get {
				return _footer.CancelButton;
			}
		}
		/// <summary>
		/// These overrides hide the look that makeTabControlInvisible sets, so the designer neither
		/// shows nor serializes it.
		/// </summary>
		[Browsable(false),
		 EditorBrowsable(EditorBrowsableState.Never),
		 DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public override DefaultBoolean ShowTabHeader {
			get { return base.ShowTabHeader; }
			set { base.ShowTabHeader = value; }
		}

		[Browsable(false),
		 EditorBrowsable(EditorBrowsableState.Never),
		 DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public override BorderStyles BorderStyle {
			get { return base.BorderStyle; }
			set { base.BorderStyle = value; }
		}


		[Browsable(false),
		 EditorBrowsable(EditorBrowsableState.Never),
		 DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public override BorderStyles BorderStylePage {
			get { return base.BorderStylePage; }
			set { base.BorderStylePage = value; }
		}
		[Browsable(false),
		 EditorBrowsable(EditorBrowsableState.Never),
		 DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public override UserLookAndFeel LookAndFeel {
			get { return base.LookAndFeel; }
		}

		[Browsable(false),
		 EditorBrowsable(EditorBrowsableState.Never),
		 DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public new Padding Padding {
			get { return base.Padding; }
			set { base.Padding = value; }
		}

		[Browsable(false),
		 EditorBrowsable(EditorBrowsableState.Never),
		 DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public new Padding Margin {
			get { return base.Margin; }
			set { base.Margin = value; }
		}
		/// <summary>
		/// Connection is tried only at runtime. If FindForm still returns null, a later parent
		/// change tries again.
		/// </summary>
		protected override void OnParentChanged(EventArgs e) {
			base.OnParentChanged(e);
			if (!DesignModeHelper.IsDesignMode && !_autoConnected)
				autoConnect();
		}

		/// <summary>
		/// Ctrl+Tab is suppressed both before and after the base handler, so the flag stays set
		/// whatever the base handler does with it.
		/// </summary>
		protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e) {
			if (e.Control && e.KeyCode == Keys.Tab) {
				e.SuppressKeyPress = true;
			}
			base.OnKeyDown(e);
			if (e.Control && e.KeyCode == Keys.Tab) {
				e.SuppressKeyPress = true;
			}
		}

		private void autoConnect() {
			Form form = FindForm();
			if (form != null) {
				_autoConnected = true;
				// The scan waits for Form.Load so the sibling panels are already in
				// Parent.Controls. If several headers or footers are present, the last one found
				// is kept. Because of AcceptButton and CancelButton, Enter clicks Next and Esc
				// clicks Cancel.
				form.Load += delegate {
					if (this.Parent != null) {
						foreach (Control c in this.Parent.Controls) {
							MyWizardTopHeaderPanelControl header = c as MyWizardTopHeaderPanelControl;
							if (header != null) {
								_header = header;
							} else {
								MyWizardFooterPanelControl footer = c as MyWizardFooterPanelControl;
								if (footer != null) {
									_footer = footer;
									_footer.PreviousButton.Click += PreviousButton_Click;
									_footer.NextButton.Click += NextButton_Click;
									_footer.FinishButton.Click += FinishButton_Click;
									_footer.CancelButton.Click += CancelButton_Click;
									form.AcceptButton = _footer.NextButton;
									form.CancelButton = _footer.CancelButton;
								}
							}
						}
					}
					// The first page is selected and the header is set directly, because
					// SelectedPageChanged need not fire when the index is already 0.
					if (TabPages.Count > 0) {
						_ignoreSelectionChange = true;
						SelectedTabPageIndex = 0;
						if (_header != null) {
							_header.Text = this.TabPages[0].Text;
						}
						_ignoreSelectionChange = false;
					}
					// ResetButtons reads the footer's buttons, so the parent must hold a footer
					// panel.
					ResetButtons();
				};
			}
		}

		/// <summary>
		/// Called from OnCreateControl. Example: every page gets a zero margin, while the control
		/// gets 9 pixels of padding and margin on all sides.
		/// </summary>
		static void makeTabControlInvisible(XtraTabControl tabControl) {
			tabControl.SelectedTabPageIndex = 0;
			// Make wizard
			tabControl.ShowTabHeader = DefaultBoolean.False;
			tabControl.BorderStyle = BorderStyles.NoBorder;
			tabControl.BorderStylePage = BorderStyles.NoBorder;
			tabControl.LookAndFeel.Style = LookAndFeelStyle.Flat;
			tabControl.LookAndFeel.UseDefaultLookAndFeel = false;
			tabControl.Padding = new Padding(9);
			tabControl.Margin = new Padding(9);
			foreach (XtraTabPage page in tabControl.TabPages) {
				page.Margin = new Padding(0);
			}
		}

		// This ensures that the child tab pages use instances of our special tab page rather than XtraTabPage itself
		protected override XtraTabPageCollection CreateTabCollection() {
			return new MyWizardTabPageCollection(this);
		}

		protected override void OnCreateControl() {
			base.OnCreateControl();

			makeTabControlInvisible(this);
		}

		void InitializeComponent() {
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// MyWizardTabControl
			// 
			this.SelectedPageChanged += this.MyWizardTabControl_SelectedPageChanged;
			this.SelectedPageChanging += this.MyWizardTabControl_SelectedPageChanging;
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

		}
		/// <summary>
		/// Each button goes back to the initial location the footer reports and is enabled, visible
		/// and labelled from the resources. Finish is visible only when the footer's
		/// WantShowFinishButton is true.
		/// </summary>
		public void ResetButtons() {
			PreviousButton.Location = _footer.InitialPreviousButtonLocation;
			NextButton.Location = _footer.InitialNextButtonLocation;
			FinishButton.Location = _footer.InitialFinishButtonLocation;
			CancelButton.Location = _footer.InitialCancelButtonLocation;

			PreviousButton.Enabled = true;
			PreviousButton.Visible = true;
			PreviousButton.Text = SkinningResources.MyWizardTabControl_ResetButtons_Back;
			NextButton.Enabled = true;
			NextButton.Visible = true;
			NextButton.Text = SkinningResources.MyWizardTabControl_ResetButtons_Next;
			FinishButton.Enabled = true;
			FinishButton.Visible = _footer.WantShowFinishButton;
			FinishButton.Text = SkinningResources.MyWizardTabControl_ResetButtons_Finish;
			CancelButton.Enabled = true;
			CancelButton.Visible = true;
			CancelButton.Text = SkinningResources.MyWizardTabControl_ResetButtons_Cancel;
		}

		/// <summary>
		/// At runtime the header shows the text of whichever page became selected.
		/// </summary>
		private void MyWizardTabControl_SelectedPageChanged(object sender, TabPageChangedEventArgs e) {
			if (!DesignModeHelper.IsDesignMode) {
				if (_header != null) {
					_header.Text = e.Page.Text;
				}
			}
		}

		private void MyWizardTabControl_SelectedPageChanging(object sender, TabPageChangingEventArgs e) {
		}

		private void CancelButton_Click(object sender, EventArgs e) {
			if (CancelButtonClick != null)
				CancelButtonClick(this, EventArgs.Empty);
		}
		private void FinishButton_Click(object sender, EventArgs e) {
			if (FinishButtonClick != null)
				FinishButtonClick(this, EventArgs.Empty);
		}
		/// <summary>
		/// Example with 4 pages on index 1. If the handler leaves the index at 1, it becomes 2. If
		/// the handler moves to 3, pageIdSet prevents a second step. If the handler's change was
		/// cancelled, _cancelNext prevents the step. On index 3 nothing happens.
		/// </summary>
		private void NextButton_Click(object sender, EventArgs e) {
			_cancelNext = false;
			bool pageIdSet = false;
			if (NextButtonClick != null) {
				int pageId = SelectedTabPageIndex;
				NextButtonClick(this, EventArgs.Empty);
				int newPageId = SelectedTabPageIndex;
				pageIdSet = pageId != newPageId;
			}
			if (!_cancelNext && !pageIdSet && SelectedTabPageIndex < TabPages.Count - 1)
				SelectedTabPageIndex++;
		}

		/// <summary>
		/// After the base handler runs, a cancelled change is recorded so NextButton_Click skips
		/// its automatic step.
		/// </summary>
		protected override void OnSelectedPageChanging(object sender, ViewInfoTabPageChangingEventArgs e) {
			base.OnSelectedPageChanging(sender, e);
			if (e.Cancel)
				_cancelNext = true;
		}

		/// <summary>
		/// Same pattern as Next, without the cancel flag. On index 0 with no handler change, the
		/// index stays at 0.
		/// </summary>
		private void PreviousButton_Click(object sender, EventArgs e) {
			bool pageIdSet = false;
			if (PreviousButtonClick != null) {
				int pageId = SelectedTabPageIndex;
				PreviousButtonClick(this, EventArgs.Empty);
				int newPageId = SelectedTabPageIndex;
				pageIdSet = pageId != newPageId;
			}
			if (!pageIdSet && SelectedTabPageIndex > 0)
				SelectedTabPageIndex--;
		}

		/// <summary>
		/// Raised with this control as sender. Next and Previous handlers may set
		/// SelectedTabPageIndex themselves to replace the default one-page step.
		/// </summary>
		public event EventHandler CancelButtonClick;
		public event EventHandler NextButtonClick;
		public event EventHandler FinishButtonClick;
		public event EventHandler PreviousButtonClick;
	}
}
