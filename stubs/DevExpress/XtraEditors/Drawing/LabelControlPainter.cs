// Stand-in for DevExpress.XtraEditors.Drawing label painting: LabelInfoArgs, LabelControlObjectPainter, LabelControlSkinObjectPainter, LabelControlPainter.
using System.Drawing;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors.Drawing
{
    public class LabelInfoArgs : ObjectInfoArgs
    {
        public LabelInfoArgs(LabelControlViewInfo viewInfo) { ViewInfo = viewInfo; }
        public LabelControlViewInfo ViewInfo { get; }
        public AppearanceObject PaintAppearance { get; set; }
        public string Text { get; set; }
        public Rectangle TextRect { get; set; }
    }

    public class LabelControlObjectPainter : ObjectPainter
    {
        public override void DrawObject(ObjectInfoArgs e)
        {
            var le = (LabelInfoArgs)e;
            if (!le.PaintAppearance.BackColor.IsEmpty && le.PaintAppearance.BackColor.A > 0) e.Cache.FillRectangle(le.PaintAppearance.BackColor, e.Bounds);
            DrawSimpleString(le);
        }

        protected virtual void DrawSimpleString(LabelInfoArgs le)
        {
            if (string.IsNullOrEmpty(le.Text)) return;
            var app = le.PaintAppearance;
            var format = app.GetStringFormat();
            if (app.TextOptions.VAlignment == VertAlignment.Default) format.LineAlignment = StringAlignment.Near;
            le.Cache.DrawString(le.Text, app.GetFont(), le.Cache.GetSolidBrush(app.GetForeColor()), le.TextRect, format);
        }
    }

    public class LabelControlSkinObjectPainter : LabelControlObjectPainter
    {
        public LabelControlSkinObjectPainter(ISkinProvider provider) { Provider = provider; }
        public ISkinProvider Provider { get; }
    }

    public class LabelControlPainter : BaseControlPainter
    {
        public override void Draw(ControlGraphicsInfoArgs info)
        {
            var vi = (LabelControlViewInfo)info.ViewInfo;
            var owner = (LabelControl)vi.OwnerControl;
            var app = new AppearanceObject(vi.PaintAppearance);
            if (!app.Options.UseForeColor) app.ForeColor = owner.ForeColor;
            if (!app.Options.UseFont) app.Font = owner.Font;
            if (!owner.Enabled) app.ForeColor = SystemColors.GrayText;
            var args = new LabelInfoArgs(vi) { Cache = info.Cache, Bounds = vi.Bounds, State = vi.State, PaintAppearance = app, Text = owner.DisplayText, TextRect = vi.TextRect };
            vi.LabelPainter.DrawObject(args);
        }
    }
}
