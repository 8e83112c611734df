/*
 * Header strip for the new-website wizard, pinned to a height of 96. The size limits and the
 * Height, Padding and BackColor overrides all ignore incoming values and return fixed ones. At
 * runtime it paints the caption text, vertically centred inside the padded area, and a step icon
 * chosen by PageIndex near the right edge. In design mode it paints only a dashed outline of the
 * padded area, and styles, height and background are applied in the constructor only outside
 * design mode.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using SolsaRel.Skinning;

namespace SolsaRel.Specialized.NewWebsiteWizard
{
    public class NewWebsiteWizardHeaderControl : Panel
    {
        #region Const

        const int MyHeight = 96;

        #endregion

        #region Felder

        /// <summary>
        /// Current wizard step. OnPaint gives 1, 2 and 3 their own icons and maps every other
        /// value, including 0, to the first icon.
        /// </summary>
        int _pageIndex = 0;

        #endregion

        #region Konstruktor
        public NewWebsiteWizardHeaderControl()
            : base()
        {
            InitializeComponent();

            if (DesignModeHelper.IsDesignMode == false)
            {
                // UserPaint, AllPaintingInWmPaint and OptimizedDoubleBuffer keep all drawing in
                // OnPaint, rendered off-screen. ResizeRedraw repaints the whole control on resize,
                // which matters because the icon position depends on Width.
                DoubleBuffered = true;
                SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                SetStyle(ControlStyles.ResizeRedraw, true);
                SetStyle(ControlStyles.UserPaint, true);
                SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
                UpdateStyles();

                // Sofort die richtige Höhe einstellen, weil die auch der Skinner braucht.
                Height = MyHeight;

                // Hintergrund schon im Konstruktor, weil der Skinner bei Entwicklung sonst die Sachen malt.
                BackColor = SkinHelper.NewWebsiteWizardHeaderBackgroundColor;
            }
        }

        #endregion

		#region OnCreateControl

		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			// Font is set here, after creation. OnPaint measures with Font but draws with the skin
			// header font, so the two agree only while Font keeps this value.
			Font = SkinHelper.NewWebsiteWizardHeaderFont;
		}

		#endregion

        #region Props

        /// <summary>
        /// Alias for Text, which is what OnPaint reads as the caption.
        /// </summary>
        public string Caption
        {
            get
            {
                return Text;
            }
            set
            {
                Text = value;
            }
        }

        public int PageIndex
        {
            get
            {
                return _pageIndex;
            }
            set
            {
                _pageIndex = value;
                // Invalidate so the step icon is redrawn for the new index.
                Invalidate();
            }
        }

        #region Overrides

        #region Public Overrides etc
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Size MaximumSize
        {
            // Width may range up to 16384, but the height is locked to MyHeight both ways; the
            // setter ignores the value it is given.
            get { return new Size(16 * 1024, MyHeight); }
            set { base.MaximumSize = new Size(16 * 1024, MyHeight); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Size MinimumSize
        {
            get { return new Size(10, MyHeight); }
            set { base.MinimumSize = new Size(10, MyHeight); }
        }

        /// <summary>
        /// Insets the caption by 26 pixels on the left and 32 on the right; this value is returned
        /// whatever is assigned.
        /// </summary>
        private readonly Padding _myPadding = new Padding(26, 0, 32, 0);

        /// <summary>
        /// The new modifier hides the base Padding, so code using this type directly, including
        /// OnPaint, always gets _myPadding; the setter pushes the same fixed value into the base.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new Padding Padding
        {
            get
            {
                return _myPadding;
            }
            set
            {
                base.Padding = _myPadding;
            }
        }

        /// <summary>
        /// Also hides Height: reads return MyHeight and any write resets the base height to
        /// MyHeight, including the assignment in the constructor.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new int Height
        {
            get
            {
                return MyHeight;
            }
            set
            {
                base.Height = MyHeight;
            }
        }

        /// <summary>
        /// The background always comes from the skin colour; assigned colours are discarded.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Color BackColor
        {
            get
            {
                return SkinHelper.NewWebsiteWizardHeaderBackgroundColor;
            }
            set
            {
                base.BackColor = SkinHelper.NewWebsiteWizardHeaderBackgroundColor;
            }
        }
        #endregion
        #endregion
        #endregion

        #region Event-Overrides
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Wenn im Designmode, dann wenigstens ein Rahmen malen, damit der Benutzer auch etwas sieht (zu Debug/Design-Zwecken)
            if (DesignModeHelper.IsDesignMode == true)
            {
                using (var brush = new HatchBrush(System.Drawing.Drawing2D.HatchStyle.DashedVertical, System.Drawing.SystemColors.ControlDark))
                {
                    using (var pen = new Pen(brush))
                    {
                        var rr = ClientRectangle;
                        Rectangle borderRect = new Rectangle(rr.Left + Padding.Left, ClientRectangle.Top + Padding.Top, ClientRectangle.Width - Padding.Horizontal, ClientRectangle.Height - Padding.Vertical);
                        // Shrinking by one pixel keeps the outline inside the client area, since
                        // DrawRectangle draws its right and bottom edges at x + width and y +
                        // height.
                        borderRect.Inflate(-1, -1);
                        e.Graphics.DrawRectangle(pen, borderRect);
                    }
                }
            }
            else
            {
                // The caption and the step icon are both drawn only when Text is non-empty.
                if (string.IsNullOrEmpty(Text) == false)
                {
                    var rr = ClientRectangle;
                    // With Width 500, the inner area starts at x 26 with width 442 (500 - 26 -
                    // 32), at full height because top and bottom padding are zero.
                    var innerRect = new Rectangle(rr.Left + Padding.Left, rr.Top + Padding.Top, rr.Width - Padding.Horizontal, rr.Height - Padding.Vertical);

					var textSize = e.Graphics.MeasureString(Text, Font);

					// A box one text line high is centred vertically, with the top truncated to
					// int. For example, text 20 high in a 96-high area starts at 38.
					var txtRect = new Rectangle(innerRect.Left, (int)(innerRect.Top + (innerRect.Height - textSize.Height) / 2), innerRect.Width, (int)textSize.Height);
                    // Ellipsis trimming shortens captions that do not fit the box.
                    using (var format = new StringFormat(){Trimming=StringTrimming.EllipsisCharacter})
                    {
						e.Graphics.DrawString(Text, SkinHelper.NewWebsiteWizardHeaderFont, SkinHelper.GetUntranslatedBrush(SkinHelper.NewWebsiteWizardHeaderTextColor), txtRect, format);
                    }

                    Image iconImage;
                    switch (this._pageIndex)
                    {
                        default:
                            iconImage = NewWebsiteWizardResourcesHolder.Pos1;
                            break;
                        case 1:
                            iconImage = NewWebsiteWizardResourcesHolder.Pos2;
                            break;
                        case 2:
                            iconImage = NewWebsiteWizardResourcesHolder.Pos3;
                            break;
                        case 3:
                            iconImage = NewWebsiteWizardResourcesHolder.Pos4;
                            break;
                    }

                    // The icon's right edge sits 28 pixels in from the control's right edge,
                    // vertically centred on the fixed height, and the image is drawn at its own
                    // pixel size.
                    e.Graphics.DrawImage(iconImage, new Rectangle(Width - 28 - iconImage.Width, (Height - iconImage.Height) / 2, iconImage.Width, iconImage.Height),0,0,iconImage.Width,iconImage.Height,GraphicsUnit.Pixel);
                }
            }
        }

        #endregion

        #region IDispoabe

        /// <summary>
        /// Disposes the designer's component container, if one exists, before the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generierter Code

        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // HeaderControl
            // 
            this.Name = "HeaderControl";
            this.Size = new System.Drawing.Size(153, 104);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
