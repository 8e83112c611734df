// Stand-in for DevExpress.XtraEditors.Drawing.BaseControlPainter and ControlGraphicsInfoArgs: draws a control's back, border and text plainly.
using System.Drawing;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors.Drawing
{
    public class ControlGraphicsInfoArgs : GraphicsInfoArgs
    {
        public ControlGraphicsInfoArgs(BaseControlViewInfo viewInfo, GraphicsCache cache, Rectangle bounds) : base(cache, bounds) { ViewInfo = viewInfo; }
        public BaseControlViewInfo ViewInfo { get; }
    }

    public class BaseControlPainter
    {
        public virtual void Draw(ControlGraphicsInfoArgs info)
        {
            DrawBorder(info);
            DrawContent(info);
        }

        protected virtual void DrawBorder(ControlGraphicsInfoArgs info)
        {
            var vi = info.ViewInfo;
            var painter = vi.BorderPainter;
            if (painter == null) return;
            painter.DrawObject(new BorderObjectInfoArgs(info.Cache, vi.Bounds, vi.State) { BackAppearance = vi.PaintAppearance });
        }

        protected virtual void DrawContent(ControlGraphicsInfoArgs info)
        {
            var vi = info.ViewInfo;
            var app = vi.PaintAppearance;
            if (app != null && !app.BackColor.IsEmpty) info.Cache.FillRectangle(app.BackColor, vi.ClientRect);
            DrawText(info);
        }

        protected virtual void DrawText(ControlGraphicsInfoArgs info)
        {
            var vi = info.ViewInfo;
            var text = vi.OwnerControl?.Text;
            if (string.IsNullOrEmpty(text)) return;
            DrawString(info, vi.ContentRect, text, vi.PaintAppearance);
        }

        protected virtual void DrawString(ControlGraphicsInfoArgs info, Rectangle bounds, string text, AppearanceObject appearance)
            => appearance.DrawString(info.Cache, text, bounds);
    }
}
