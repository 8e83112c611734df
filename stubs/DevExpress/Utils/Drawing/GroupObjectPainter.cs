// Stand-in for DevExpress.Utils.Drawing group panel painting: IPanelControlOwner, GroupObjectInfoArgs and SkinGroupObjectPainter.
using System.Drawing;
using DevExpress.Skins;
using DevExpress.XtraEditors;

namespace DevExpress.Utils.Drawing
{
    public interface IPanelControlOwner
    {
        Color GetForeColor();
        ObjectPainter CreateBorderPainter();
        void OnCustomDrawCaption(GroupCaptionCustomDrawEventArgs e);
    }

    public class ObjectCustomDrawEventArgs : System.EventArgs
    {
        public ObjectCustomDrawEventArgs(GraphicsCache cache, ObjectPainter painter, ObjectInfoArgs args) { Cache = cache; Painter = painter; ObjectArgs = args; }
        public GraphicsCache Cache { get; }
        public Graphics Graphics => Cache.Graphics;
        public ObjectPainter Painter { get; }
        public ObjectInfoArgs ObjectArgs { get; }
        public Rectangle Bounds => ObjectArgs.Bounds;
        public bool Handled { get; set; }
    }

    public class GroupObjectInfoArgs : ObjectInfoArgs
    {
        public string Caption { get; set; }
        public bool ShowCaption { get; set; } = true;
        public Rectangle CaptionBounds { get; set; }
        public Rectangle TextBounds { get; set; }
        public Rectangle ControlClientBounds { get; set; }
        public AppearanceObject AppearanceCaption { get; set; } = new AppearanceObject();
        public Locations CaptionLocation { get; set; }
        public int BorderSize => 1;
        public AppearanceObject Appearance => BackAppearance;
    }

    public class GroupObjectPainter : ObjectPainter
    {
        public GroupObjectPainter(IPanelControlOwner owner) { Owner = owner; }
        public IPanelControlOwner Owner { get; }
        public virtual AppearanceDefault DefaultAppearanceCaption => new AppearanceDefault(System.Drawing.SystemColors.ControlText, System.Drawing.Color.Empty);
        protected virtual ObjectPainter GetBorderPainter(ObjectInfoArgs e) => Owner?.CreateBorderPainter() ?? new BorderPainter();

        public override void DrawObject(ObjectInfoArgs e)
        {
            base.DrawObject(e);
            var info = e as GroupObjectInfoArgs;
            if (info == null || e.Cache == null) return;
            if (info.ShowCaption && !string.IsNullOrEmpty(info.Caption))
            {
                var args = new GroupCaptionCustomDrawEventArgs(e.Cache, this, info);
                Owner?.OnCustomDrawCaption(args);
                if (!args.Handled) info.AppearanceCaption.DrawString(e.Cache, info.Caption, info.TextBounds);
            }
        }

        public override Rectangle GetObjectClientRectangle(ObjectInfoArgs e)
        {
            var info = e as GroupObjectInfoArgs;
            if (info == null || !info.ShowCaption) return e.Bounds;
            var h = info.AppearanceCaption.Font.Height + 4;
            info.CaptionBounds = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width, h);
            info.TextBounds = Rectangle.Inflate(info.CaptionBounds, -4, 0);
            return new Rectangle(e.Bounds.X, e.Bounds.Y + h, e.Bounds.Width, e.Bounds.Height - h);
        }
    }

    public class SkinGroupObjectPainter : GroupObjectPainter
    {
        public SkinGroupObjectPainter(IPanelControlOwner owner, ISkinProvider provider) : this(owner, provider, CommonSkins.SkinGroupPanel) { }
        public SkinGroupObjectPainter(IPanelControlOwner owner, ISkinProvider provider, string groupPanelSkinElementName) : base(owner)
        {
            Provider = provider;
            GroupPanelSkinElementName = groupPanelSkinElementName;
        }

        public ISkinProvider Provider { get; }
        public string GroupPanelSkinElementName { get; }
        protected virtual Skin GetSkin() => CommonSkins.GetSkin(Provider);
        protected virtual SkinElement GetPanelSkinElement(GroupObjectInfoArgs info) => GetSkin()[GroupPanelSkinElementName];
        protected virtual SkinElement GetPanelCaptionSkinElement(GroupObjectInfoArgs info) => GetSkin()[GroupPanelSkinElementName + CommonSkins.SkinGroupPanelCaptionTop];
    }
}

namespace DevExpress.XtraEditors
{
    using DevExpress.Utils;
    using DevExpress.Utils.Drawing;

    public class GroupCaptionCustomDrawEventArgs : ObjectCustomDrawEventArgs
    {
        public GroupCaptionCustomDrawEventArgs(GraphicsCache cache, ObjectPainter painter, GroupObjectInfoArgs info) : base(cache, painter, info) { }
        public GroupObjectInfoArgs Info => (GroupObjectInfoArgs)ObjectArgs;
        public Rectangle CaptionBounds => Info.CaptionBounds;
        public AppearanceObject Appearance => Info.AppearanceCaption;
    }
}
