// Stand-in for the DevExpress.Utils.Drawing border painters: a plain line border, an empty one and skin-based ones.
using System.Drawing;
using DevExpress.Skins;

namespace DevExpress.Utils.Drawing
{
    public class BorderObjectInfoArgs : ObjectInfoArgs
    {
        public BorderObjectInfoArgs() { }
        public BorderObjectInfoArgs(GraphicsCache cache, Rectangle bounds, ObjectState state) : base(cache, bounds, state) { }
    }

    public class BorderPainter : ObjectPainter
    {
        public override void DrawObject(ObjectInfoArgs e)
        {
            if (e?.Cache == null || e.Bounds.Width <= 0 || e.Bounds.Height <= 0) return;
            var r = e.Bounds;
            var color = e.BackAppearance != null && !e.BackAppearance.BorderColor.IsEmpty ? e.BackAppearance.BorderColor : SystemColors.ControlDark;
            e.Cache.Graphics.DrawRectangle(e.Cache.GetPen(color), r.X, r.Y, r.Width - 1, r.Height - 1);
        }

        public override Rectangle GetObjectClientRectangle(ObjectInfoArgs e) => Rectangle.Inflate(e.Bounds, -1, -1);
        public override Rectangle CalcBoundsByClientRectangle(ObjectInfoArgs e, Rectangle client) => Rectangle.Inflate(client, 1, 1);
    }

    public class EmptyBorderPainter : BorderPainter
    {
        public override void DrawObject(ObjectInfoArgs e) { }
        public override Rectangle GetObjectClientRectangle(ObjectInfoArgs e) => e.Bounds;
        public override Rectangle CalcBoundsByClientRectangle(ObjectInfoArgs e, Rectangle client) => client;
    }

    /// <summary>A border drawn from a skin element; with no skin image it falls back to the plain line.</summary>
    public class SkinBorderPainter : BorderPainter
    {
        public SkinBorderPainter(ISkinProvider provider) { Provider = provider; }

        public ISkinProvider Provider { get; }

        protected virtual SkinElementInfo CreateInfo(ObjectInfoArgs e) => new SkinElementInfo(CommonSkins.GetSkin(Provider)["TextBorder"], e.Bounds);

        public override void DrawObject(ObjectInfoArgs e)
        {
            var info = CreateInfo(e);
            if (info?.Element?.Image.Image != null && e.Cache != null)
            {
                info.Bounds = e.Bounds;
                info.Cache = e.Cache;
                info.State = e.State;
                SkinElementPainter.Default.DrawObject(info);
            }
            else base.DrawObject(e);
        }
    }

    public class SkinTextBorderPainter : SkinBorderPainter
    {
        public SkinTextBorderPainter(ISkinProvider provider) : base(provider) { }
    }

    public class SkinProgressBorderPainter : SkinBorderPainter
    {
        public SkinProgressBorderPainter(ISkinProvider provider, bool horz) : base(provider) { IsHorz = horz; }
        public bool IsHorz { get; }
        protected override SkinElementInfo CreateInfo(ObjectInfoArgs e)
            => new SkinElementInfo(EditorsSkins.GetSkin(Provider)[IsHorz ? EditorsSkins.SkinProgressBorder : EditorsSkins.SkinProgressBorderVert], e.Bounds);
    }

    public class SkinGroupBorderPainter : SkinBorderPainter
    {
        public SkinGroupBorderPainter(SkinGroupObjectPainter groupPainter, ISkinProvider provider) : base(provider) { GroupPainter = groupPainter; }
        public SkinGroupObjectPainter GroupPainter { get; }
        protected virtual SkinElement GetPanelSkinElement(GroupObjectInfoArgs info) => CommonSkins.GetSkin(Provider)[CommonSkins.SkinGroupPanel];
        protected override SkinElementInfo CreateInfo(ObjectInfoArgs e) => new SkinElementInfo(GetPanelSkinElement(e as GroupObjectInfoArgs), e.Bounds);
    }
}
