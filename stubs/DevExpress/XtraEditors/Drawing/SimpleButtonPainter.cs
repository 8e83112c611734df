// Stand-in for DevExpress.XtraEditors.Drawing button painters: SimpleButtonPainter, DropDownButtonPainter and SkinDropDownButtonPainter.
using System.Drawing;
using System.Drawing.Imaging;
using DevExpress.Skins;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors.Drawing
{
    public class SimpleButtonPainter : BaseControlPainter
    {
        public override void Draw(ControlGraphicsInfoArgs info)
        {
            var vi = (SimpleButtonViewInfo)info.ViewInfo;
            vi.ButtonInfo.Cache = info.Cache;
            vi.ButtonPainter.DrawObject(vi.ButtonInfo);
        }
    }

    /// <summary>Draws a drop-down button: the button part with the painter it wraps, then the arrow.</summary>
    public class DropDownButtonPainter : EditorButtonPainter
    {
        public DropDownButtonPainter(EditorButtonPainter buttonPainter) { ButtonPainter = buttonPainter; }

        public EditorButtonPainter ButtonPainter { get; }

        protected override void DrawButton(EditorButtonObjectInfoArgs e)
        {
            if (ButtonPainter != null) ButtonPainter.DrawObject(e); else base.DrawButton(e);
        }

        protected override void DrawContent(EditorButtonObjectInfoArgs e, Rectangle content)
        {
            if (ButtonPainter == null) base.DrawContent(e, content);
        }
    }

    public class SkinDropDownButtonPainter : SkinEditorButtonPainter
    {
        public SkinDropDownButtonPainter(ISkinProvider provider) : base(provider) { }
    }
}
