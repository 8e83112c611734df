// Stand-in for DevExpress.XtraEditors.ViewInfo editor view infos: BaseEditViewInfo, TextEditViewInfo, ButtonEditViewInfo and their kin.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.ViewInfo
{
    public class BaseEditViewInfo : BaseControlViewInfo
    {
        public BaseEditViewInfo(RepositoryItem item) : base(item?.OwnerEdit) { Item = item; }

        public RepositoryItem Item { get; }
        public BaseEdit OwnerEdit => Item?.OwnerEdit;
        public GraphicsInfo GInfo => GraphicsInfo.Default;
        public AppearanceObject Appearance => Item.Appearance;
        public AppearanceObject AppearanceDisabled => Item.AppearanceDisabled;
        public override BorderStyles BorderStyle => Item.BorderStyle;
        public override UserLookAndFeel LookAndFeel => OwnerEdit?.LookAndFeel ?? UserLookAndFeel.Default;
        public override ISkinProvider Provider => LookAndFeel;
        public object EditValue => OwnerEdit?.EditValue;
        public virtual bool DefaultAllowDrawFocusRect => false;
        public bool AllowDrawFocusRect => DefaultAllowDrawFocusRect && OwnerEdit != null && OwnerEdit.Focused;

        public override AppearanceObject PaintAppearance
        {
            get
            {
                var app = new AppearanceObject(Appearance);
                var edit = OwnerEdit;
                if (edit != null)
                {
                    if (!app.Options.UseFont) app.Font = edit.Font;
                    if (!app.Options.UseForeColor) app.ForeColor = edit.ForeColor;
                    if (!app.Options.UseBackColor) app.BackColor = edit.BackColor;
                    if (!edit.Enabled) app.ForeColor = AppearanceDisabled.Options.UseForeColor ? AppearanceDisabled.ForeColor : SystemColors.GrayText;
                }
                return app;
            }
        }

        public override void CalcViewInfo(Rectangle bounds)
        {
            if (OwnerControl == null) OwnerControl = OwnerEdit;
            base.CalcViewInfo(bounds);
        }

        public virtual void CalcViewInfo(Graphics g) => CalcViewInfo(g, OwnerEdit?.ClientRectangle ?? Bounds);
    }

    public class TextEditViewInfo : BaseEditViewInfo
    {
        public TextEditViewInfo(RepositoryItem item) : base(item) { }

        public new RepositoryItemTextEdit Item => (RepositoryItemTextEdit)base.Item;
        public Rectangle MaskBoxRect { get; protected set; }

        protected override void CalcContentRect(Rectangle bounds)
        {
            base.CalcContentRect(bounds);
            var rect = bounds;
            MaskBoxRect = CalcMaskBoxRect(ContentRect, ref rect);
        }

        protected virtual Rectangle CalcMaskBoxRect(Rectangle content, ref Rectangle rect)
        {
            var h = PaintAppearance.Font.Height + 2;
            var r = Rectangle.Inflate(content, -2, 0);
            if ((OwnerEdit as TextEdit)?.IsMultiLine != true && r.Height > h) r = new Rectangle(r.X, r.Y + (r.Height - h) / 2, r.Width, h);
            return r;
        }
    }

    public class MemoEditViewInfo : TextEditViewInfo
    {
        public MemoEditViewInfo(RepositoryItem item) : base(item) { }
    }

    public class ButtonEditViewInfo : TextEditViewInfo
    {
        private EditorButtonPainter _buttonPainter;

        public ButtonEditViewInfo(RepositoryItem item) : base(item) { }

        public new RepositoryItemButtonEdit Item => (RepositoryItemButtonEdit)base.Item;
        public EditorButtonObjectCollection RightButtons { get; } = new EditorButtonObjectCollection();
        public EditorButtonObjectCollection LeftButtons { get; } = new EditorButtonObjectCollection();
        public EditorButtonPainter EditorButtonPainter => _buttonPainter ?? (_buttonPainter = CreateButtonPainter());

        protected virtual EditorButtonPainter CreateButtonPainter() => new SkinEditorButtonPainter(Provider);
        public virtual ObjectPainter GetButtonPainter(EditorButtonObjectInfoArgs e) => EditorButtonPainter;
        protected override void UpdatePainters() { base.UpdatePainters(); _buttonPainter = null; }

        protected override void CalcContentRect(Rectangle bounds)
        {
            RightButtons.Clear();
            LeftButtons.Clear();
            var state = State;
            var right = bounds.Right;
            var left = bounds.Left;
            foreach (var b in Item.Buttons)
            {
                if (!b.Visible) continue;
                var w = b.Width > 0 ? b.Width : Math.Min(bounds.Height, 18);
                var args = new EditorButtonObjectInfoArgs(b, b.Appearance) { State = OwnerEdit != null && !OwnerEdit.Enabled ? ObjectState.Disabled : ObjectState.Normal };
                if (b.IsLeft) { args.Bounds = new Rectangle(left, bounds.Y, w, bounds.Height); left += w; LeftButtons.Add(args); }
                else { right -= w; args.Bounds = new Rectangle(right, bounds.Y, w, bounds.Height); RightButtons.Add(args); }
            }
            base.CalcContentRect(new Rectangle(left, bounds.Y, Math.Max(0, right - left), bounds.Height));
        }

        public EditorButtonObjectInfoArgs ButtonAt(Point p)
        {
            foreach (var b in RightButtons) if (b.Bounds.Contains(p)) return b;
            foreach (var b in LeftButtons) if (b.Bounds.Contains(p)) return b;
            return null;
        }
    }

    public class EditorButtonObjectCollection : List<EditorButtonObjectInfoArgs> { }

    public class PopupBaseEditViewInfo : ButtonEditViewInfo
    {
        public PopupBaseEditViewInfo(RepositoryItem item) : base(item) { }
    }

    public class ComboBoxViewInfo : PopupBaseEditViewInfo
    {
        public ComboBoxViewInfo(RepositoryItem item) : base(item) { }
    }

    public class DateEditViewInfo : PopupBaseEditViewInfo
    {
        public DateEditViewInfo(RepositoryItem item) : base(item) { }
    }

    public class BaseSpinEditViewInfo : ButtonEditViewInfo
    {
        public BaseSpinEditViewInfo(RepositoryItem item) : base(item) { }
    }

    public class HyperLinkEditViewInfo : ButtonEditViewInfo
    {
        public HyperLinkEditViewInfo(RepositoryItem item) : base(item) { }
        public virtual int HorzImageIndent => 2;
        public virtual int VertImageIndent => 0;
    }
}
