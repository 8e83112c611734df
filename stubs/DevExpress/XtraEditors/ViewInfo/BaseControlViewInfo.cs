// Stand-in for DevExpress.XtraEditors.ViewInfo.BaseControlViewInfo and BaseStyleControlViewInfo: a control's bounds, state and painters.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.ViewInfo
{
    public class BaseControlViewInfo
    {
        private BorderPainter _borderPainter;

        public BaseControlViewInfo(Control owner) { OwnerControl = owner; }

        public Control OwnerControl { get; protected set; }
        public Rectangle Bounds { get; set; }
        public Rectangle ClientRect { get; set; }
        protected Rectangle fContentRect;
        public Rectangle ContentRect { get => fContentRect; set => fContentRect = value; }
        public bool IsReady { get; set; }
        public virtual ObjectState State { get; set; }
        public virtual AppearanceObject PaintAppearance { get; } = new AppearanceObject();
        public virtual ISkinProvider Provider => (OwnerControl as BaseControl)?.LookAndFeel ?? (ISkinProvider)UserLookAndFeel.Default;
        public virtual UserLookAndFeel LookAndFeel => (OwnerControl as BaseControl)?.LookAndFeel ?? UserLookAndFeel.Default;
        public BorderPainter BorderPainter => _borderPainter ?? (_borderPainter = GetBorderPainterCore());
        public virtual BorderStyles BorderStyle => (OwnerControl as BaseStyleControl)?.BorderStyle ?? BorderStyles.Default;

        public void SetDirty() { IsReady = false; }

        public virtual ObjectState CalcBorderState()
        {
            var c = OwnerControl;
            if (c == null) return ObjectState.Normal;
            if (!c.Enabled) return ObjectState.Disabled;
            var s = ObjectState.Normal;
            if (c.ClientRectangle.Contains(c.PointToClient(Control.MousePosition))) s |= ObjectState.Hot;
            if (c.ContainsFocus) s |= ObjectState.Selected;
            return s;
        }

        public virtual void CalcViewInfo(Graphics g, Rectangle bounds)
        {
            Bounds = bounds;
            State = CalcBorderState();
            CalcViewInfo(bounds);
            IsReady = true;
        }

        public virtual void CalcViewInfo(Rectangle bounds)
        {
            Bounds = bounds;
            ClientRect = BorderStyle == BorderStyles.NoBorder ? bounds : Rectangle.Inflate(bounds, -1, -1);
            CalcContentRect(ClientRect);
        }

        protected virtual void CalcContentRect(Rectangle bounds) { ContentRect = bounds; }
        protected virtual BorderPainter GetBorderPainterCore()
            => BorderStyle == BorderStyles.NoBorder ? new EmptyBorderPainter() : GetDefaultSkinBorderPainter(Provider);
        protected virtual BorderPainter GetDefaultSkinBorderPainter(ISkinProvider provider) => new SkinTextBorderPainter(provider);
        protected virtual void UpdatePainters() { _borderPainter = null; }
        protected internal virtual ObjectPainter GetBorderPainter(ObjectInfoArgs e) => BorderPainter;
        protected virtual Size CalcBorderSize() => BorderStyle == BorderStyles.NoBorder ? Size.Empty : new Size(1, 1);
    }

    public class BaseStyleControlViewInfo : BaseControlViewInfo
    {
        public BaseStyleControlViewInfo(BaseStyleControl owner) : base(owner) { }

        public new BaseStyleControl OwnerControl => (BaseStyleControl)base.OwnerControl;
        public virtual AppearanceObject Appearance => OwnerControl?.Appearance;
        public override AppearanceObject PaintAppearance => Appearance ?? base.PaintAppearance;
    }
}
