/*
 * A DevExpress-based button editor with a skinned border, a fixed height and a back-filled
 * background. The constructor stores the border skin info and, outside design mode with a
 * non-empty skin, sets the private "_viewInfo" field to a view info created by its Properties.
 * OnCreateControl then applies the dialog font and disabled colours, turns off auto height and
 * sets the fixed height. Height, MinimumSize and MaximumSize all resolve to calcHeight, so
 * assigned heights are ignored. A flag remembers whether the caret should stay hidden, and
 * OnGotFocus hides it again. The static constructor registers the repository item before any
 * instance exists.
 */
using System.ComponentModel;
using SolsaRel.General;
using SolsaRel.Skinning.CustomTextEdit;
using SolsaRel.Skinning.CustomTextEdit.BorderSkinning;
using SolsaRel.Skinning.CustomTextEdit.Normal;
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Controls;
using DevExpress.Utils;

namespace SolsaRel.Skinning.CustomButtonEdit
{
    [Designer(typeof(SolsaRel.Skinning.CustomTextEdit.MySingleLineInputCustomerDesigner))]
    public class MyButtonEdit : SolsaRel.Skinning.CustomComboBoxEdit.ExtendedManagedCueButtonEdit, ISupportInitialize, IMyBorderSkinInfoProvider
    {
        public MyBorderSkinInfo BorderSkinInfo { get; private set; }
        [DefaultValue(true)]
        public bool WantHoverBorder { get; set; }
        [DefaultValue(true)]
        public bool WantFocusBorder { get; set; }
        [DefaultValue(true)]
        public bool WantDisabledBorder { get; set; }

        /// <summary>
        /// Remembered so the hidden state survives focus changes: OnGotFocus hides the caret again
        /// after base handling while this is true.
        /// </summary>
        private bool _wantHideCaret;

        public void DoHideCaret()
        {
            HideCaret();
            _wantHideCaret = true;
        }

        public void DoShowCaret()
        {
            ShowCaret();
            _wantHideCaret = false;
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);

            if (_wantHideCaret)
            {
                HideCaret();
            }
        }

        protected override Padding DefaultMargin { get { return MyTextEdit.DefMargin; } }

        protected override Point CalculateCueLabelPosition(Point location)
        {
            var plist = base.CalculateCueLabelPosition(location);
            // The base X is discarded: the cue label sits at 9 plus AdditionalCueOffsetX, e.g. x =
            // 12 for an offset of 3, keeping the base Y.
            return new Point(9 + AdditionalCueOffsetX, plist.Y);
        }

        private const int AddIndent = 5;
        protected override int ButtonsWidths
        {
            // Reserves 5 extra pixels beyond the base buttons width.
            get { return base.ButtonsWidths + AddIndent; }
        }

        public MyButtonEdit()
            : this(MyBorderSkinInfo.Default)
        {
        }

        public MyButtonEdit(MyBorderSkinInfo skinInfo)
        {
            WantHoverBorder = true;
            WantFocusBorder = true;
            WantDisabledBorder = true;

            BorderSkinInfo = skinInfo;

            if (!DesignModeHelper.IsDesignMode && !BorderSkinInfo.IsEmpty())
            {
                // Only runs when a real skin is supplied at run time; with an empty skin or in the
                // designer the base view info is kept.
                this.SetField("_viewInfo", Properties.CreateViewInfo());
            }
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            ViewInfo.Appearance.Font = SkinHelper.DialogNormalControlFont;
            ViewInfo.AppearanceDisabled.ForeColor = SkinHelper.DisabledTextColor;
            ViewInfo.AppearanceDisabled.Options.UseForeColor = true;
            // Auto height is switched off so the fixed height assigned next is kept.
            Properties.AutoHeight = false;
            Properties.AllowGlyphSkinning = DefaultBoolean.True;
            Height = calcHeight();
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [BrowsableAttribute(false)]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public new int Height
        {
            get { return calcHeight(); }
            // The assigned value is ignored; the base always receives calcHeight.
            set { base.Height = calcHeight(); }
        }

        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        [BrowsableAttribute(false)]
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public override Size MinimumSize
        {
            // Minimum width is 10 pixels; the minimum height is pinned to calcHeight, so assigned
            // values have no effect.
            get { return new Size(10, calcHeight()); }
            set { base.MinimumSize = new Size(10, calcHeight()); }
        }

        [BrowsableAttribute(false)]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public override Size MaximumSize
        {
            // Maximum width is 16384 pixels; the height is again pinned to calcHeight.
            get { return new Size(16384, calcHeight()); }
            set { base.MaximumSize = new Size(16384, calcHeight()); }
        }

        private int calcHeight()
        {
            // 30 pixels normally, 28 when BorderStyle is NoBorder.
            return 30 - (BorderStyle == BorderStyles.NoBorder ? 2 : 0);
        }

        static MyButtonEdit()
        {
            RepositoryItemMyButtonEdit.Register();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // In the designer only base painting runs, without the manual background fill.
            if (DesignModeHelper.IsDesignMode)
            {
                base.OnPaint(e);
                return;
            }

            // The view info bounds are filled with the appearance back brush before base painting
            // draws over them.
            var brush = ViewInfo.PaintAppearance.GetBackBrush(ViewInfo.GInfo.Cache);
            var bounds = ViewInfo.Bounds;
            e.Graphics.FillRectangle(brush, bounds);

            base.OnPaint(e);
        }

        public override string EditorTypeName
        {
            get { return "MyButtonEdit"; }
        }

        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
        public new RepositoryItemMyButtonEdit Properties
        {
            // The as-cast yields null if the base Properties is not a RepositoryItemMyButtonEdit.
            get { return base.Properties as RepositoryItemMyButtonEdit; }

        }

        /// <summary>
        /// Both ISupportInitialize methods are empty, so batch initialization has no extra effect
        /// here.
        /// </summary>
        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }
    }
}
