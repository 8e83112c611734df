// Stand-in for DevExpress.XtraEditors.Drawing editor painters: BaseEditPainter, TextEditPainter, ButtonEditPainter, MemoEditPainter.
using System.Drawing;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors.Drawing
{
    public class BaseEditPainter : BaseControlPainter
    {
        protected override void DrawContent(ControlGraphicsInfoArgs info)
        {
            var vi = info.ViewInfo;
            var app = vi.PaintAppearance;
            var back = app.BackColor.IsEmpty ? SystemColors.Window : app.BackColor;
            info.Cache.FillRectangle(back, vi.ClientRect);
            DrawAdornments(info);
        }

        protected virtual void DrawAdornments(ControlGraphicsInfoArgs info) { }
        protected override void DrawText(ControlGraphicsInfoArgs info) { }
    }

    public class TextEditPainter : BaseEditPainter
    {
        protected override void DrawContent(ControlGraphicsInfoArgs info)
        {
            base.DrawContent(info);
            // The text itself is shown by the editor's mask box (a TextBox).
        }
    }

    public class MemoEditPainter : TextEditPainter { }

    public class ButtonEditPainter : TextEditPainter
    {
        protected override void DrawContent(ControlGraphicsInfoArgs info)
        {
            base.DrawContent(info);
            DrawButtons(info);
        }

        protected virtual void DrawButtons(ControlGraphicsInfoArgs info)
        {
            var vi = (ButtonEditViewInfo)info.ViewInfo;
            DrawButtons(info, vi.LeftButtons, true);
            DrawButtons(info, vi.RightButtons, true);
        }

        protected virtual void DrawButtons(ControlGraphicsInfoArgs info, EditorButtonObjectCollection collection, bool drawNormalDisabled)
        {
            var vi = (ButtonEditViewInfo)info.ViewInfo;
            foreach (var b in collection)
            {
                b.Cache = info.Cache;
                DrawButton(vi, b);
            }
        }

        protected virtual void DrawButton(ButtonEditViewInfo viewInfo, EditorButtonObjectInfoArgs info)
            => viewInfo.GetButtonPainter(info).DrawObject(info);
    }

    public class HyperLinkEditPainter : ButtonEditPainter { }
}
