// Stand-in for DevExpress.XtraEditors.BreadCrumbEditSelector: the node selector control of a BreadCrumbEdit, its view info and node painters.
using System.Drawing;
using DevExpress.Skins;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.BreadCrumbEditSelector.ViewInfo;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors.BreadCrumbEditSelector
{
    public class BreadCrumbSelector : BaseControl
    {
        private BaseControlViewInfo _viewInfo;

        public BreadCrumbSelector(IBreadCrumbOwner owner) { Owner = owner; }

        public IBreadCrumbOwner Owner { get; }
        protected override BaseControlViewInfo ViewInfo => _viewInfo ?? (_viewInfo = new BreadCrumbSelectorViewInfo(this));
    }
}

namespace DevExpress.XtraEditors.BreadCrumbEditSelector.ViewInfo
{
    public class BreadCrumbSelectorViewInfo : BaseControlViewInfo
    {
        private BaseBreadCrumbNodePainter _nodePainter;

        public BreadCrumbSelectorViewInfo(BreadCrumbSelector owner) : base(owner) { }

        public new BreadCrumbSelector OwnerControl => (BreadCrumbSelector)base.OwnerControl;
        public BaseBreadCrumbNodePainter NodePainter => _nodePainter ?? (_nodePainter = CreateNodePainter());

        protected virtual BaseBreadCrumbNodePainter CreateNodePainter() => new SkinBreadCrumbNodePainter(Provider);
        protected virtual Rectangle CalcNodeBounds(BreadCrumbNode node, Rectangle ownerBounds, Size captionSize, int offset)
            => new Rectangle(ownerBounds.X + offset, ownerBounds.Y, captionSize.Width + 8, ownerBounds.Height);
        protected virtual Rectangle CalcNodeCaptionBounds(BreadCrumbNode node, Rectangle nodeBounds, Size captionSize)
            => new Rectangle(nodeBounds.X + 4, nodeBounds.Y + (nodeBounds.Height - captionSize.Height) / 2, captionSize.Width, captionSize.Height);
        protected virtual Rectangle CalcDropDownButtonBounds(BreadCrumbNode node, Rectangle nodeBounds)
            => new Rectangle(nodeBounds.Right, nodeBounds.Y, 12, nodeBounds.Height);
    }
}

namespace DevExpress.XtraEditors.Drawing
{
    using DevExpress.Skins;
    using DevExpress.Utils.Drawing;

    public class BreadCrumbNodeObjectInfoArgs : ObjectInfoArgs
    {
        public BreadCrumbNode Node { get; set; }
        public Rectangle CaptionBounds { get; set; }
        public Rectangle DropDownButtonBounds { get; set; }
        public Utils.AppearanceObject Appearance { get; set; } = new Utils.AppearanceObject();
    }

    public class BaseBreadCrumbNodePainter : ObjectPainter
    {
        public override void DrawObject(ObjectInfoArgs e)
        {
            var arg = (BreadCrumbNodeObjectInfoArgs)e;
            DrawBackground(arg);
            DrawCaptionCore(arg);
        }

        public virtual void DrawBackground(BreadCrumbNodeObjectInfoArgs arg) { }

        public virtual void DrawCaptionCore(BreadCrumbNodeObjectInfoArgs arg)
            => arg.Cache.DrawString(arg.Node?.Caption, arg.Appearance.GetFont(), arg.Cache.GetSolidBrush(GetNodeForeColor(arg, arg.State)), arg.CaptionBounds, arg.Appearance.GetStringFormat());

        public virtual Color GetNodeForeColor(BreadCrumbNodeObjectInfoArgs arg, ObjectState state) => arg.Appearance.GetForeColor();
        public virtual int GetHorzTextIndent(BreadCrumbNodeObjectInfoArgs arg) => 4;
        public virtual int GetDropDownButtonWidth(BreadCrumbNodeObjectInfoArgs arg) => 12;
    }

    public class SkinBreadCrumbNodePainter : BaseBreadCrumbNodePainter
    {
        public SkinBreadCrumbNodePainter() : this(LookAndFeel.UserLookAndFeel.Default) { }
        public SkinBreadCrumbNodePainter(ISkinProvider provider) { Provider = provider; }
        public ISkinProvider Provider { get; }
        protected virtual SkinElementInfo GetDropDownButtonArrowInfo(BreadCrumbNodeObjectInfoArgs arg)
            => new SkinElementInfo(EditorsSkins.GetSkin(Provider)["BreadCrumbDropDownArrow"], arg.DropDownButtonBounds);
    }
}
