// Stand-in for DevExpress.XtraEditors.BaseControl and BaseStyleControl: a WinForms Control painted through a view info and a painter.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors
{
    public class BaseControl : Control
    {
        private UserLookAndFeel _lookAndFeel;

        public BaseControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public virtual UserLookAndFeel LookAndFeel => _lookAndFeel ?? (_lookAndFeel = new UserLookAndFeel(this));
        public ToolTipController ToolTipController { get; set; }
        public string ToolTip { get; set; }
        public string ToolTipTitle { get; set; }
        public virtual bool AllowFocus { get => GetStyle(ControlStyles.Selectable); set => SetStyle(ControlStyles.Selectable, value); }
        protected virtual BaseControlViewInfo ViewInfo => GetBaseViewInfo();
        protected virtual BaseControlViewInfo GetBaseViewInfo() => null;
        protected internal virtual BaseControlPainter Painter => null;
        public virtual bool IsLoading => false;

        public virtual void LayoutChanged() { ViewInfo?.SetDirty(); Invalidate(); }
        protected virtual void OnLoaded() { }
        protected override void OnCreateControl() { base.OnCreateControl(); OnLoaded(); }
        public BaseControlViewInfo GetViewInfo() => GetBaseViewInfo();

        /// <summary>Lays the view info out in the client area and has the painter draw it.</summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            var vi = ViewInfo;
            var painter = Painter;
            if (vi != null && painter != null)
            {
                using (var cache = new GraphicsCache(e))
                {
                    vi.CalcViewInfo(e.Graphics, ClientRectangle);
                    painter.Draw(new ControlGraphicsInfoArgs(vi, cache, ClientRectangle));
                }
            }
            base.OnPaint(e);
        }
    }

    public class BaseStyleControl : BaseControl
    {
        private BaseStyleControlViewInfo viewInfo;
        private BaseControlPainter _painter;
        private BorderStyles _borderStyle;

        public BaseStyleControl()
        {
            Appearance.Changed += (s, e) => LayoutChanged();
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public virtual BorderStyles BorderStyle { get => _borderStyle; set { _borderStyle = value; LayoutChanged(); } }

        protected override BaseControlViewInfo GetBaseViewInfo() => viewInfo ?? (viewInfo = CreateViewInfo());
        protected internal override BaseControlPainter Painter => _painter ?? (_painter = CreatePainter());

        protected virtual BaseStyleControlViewInfo CreateViewInfo() => new BaseStyleControlViewInfo(this);
        protected virtual BaseControlPainter CreatePainter() => new BaseControlPainter();

        protected override void OnMouseEnter(EventArgs e) { base.OnMouseEnter(e); LayoutChanged(); }
        protected override void OnMouseLeave(EventArgs e) { base.OnMouseLeave(e); LayoutChanged(); }
        protected override void OnMouseDown(MouseEventArgs e) { base.OnMouseDown(e); LayoutChanged(); }
        protected override void OnMouseUp(MouseEventArgs e) { base.OnMouseUp(e); LayoutChanged(); }
        protected override void OnEnabledChanged(EventArgs e) { base.OnEnabledChanged(e); LayoutChanged(); }
        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); LayoutChanged(); }
        protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); LayoutChanged(); }
        protected override void OnLostFocus(EventArgs e) { base.OnLostFocus(e); LayoutChanged(); }
    }
}
