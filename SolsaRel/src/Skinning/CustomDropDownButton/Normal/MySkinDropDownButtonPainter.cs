/*
 * Draws a DevExpress skinned drop-down button whose text takes SkinHelper's dialog button text
 * color and whose focus frame is drawn in SkinHelper's focus color over a shifted rectangle.
 */
using System.Drawing;
using DevExpress.Skins;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Drawing;

namespace SolsaRel.Skinning.CustomDropDownButton.Normal
{
    public class MySkinDropDownButtonPainter : SkinDropDownButtonPainter
    {
        private readonly MyDropDownButton _owner;

        public MySkinDropDownButtonPainter(ISkinProvider lookAndFeel, MyDropDownButton ownerControl)
            : base(lookAndFeel)
        {
            _owner = ownerControl;
        }

        protected override Color GetForeColor(EditorButtonObjectInfoArgs e)
        {
            // The same color is returned in every button state, because the event arguments are
            // never read.
            return SkinHelper.DialogButtonTextColor;
        }

        protected override void DrawFocusRect(EditorButtonObjectInfoArgs e, Rectangle rect)
        {
            // Rectangle is a struct, so these changes only affect the frame drawn here; for
            // example (10,10,80,20) is moved to (9,11).
            rect.Offset(-1, 1);
            rect.Height -= 2;
            rect.Width -= -2;
            e.Paint.DrawFocusRectangle(e.Graphics, rect, SkinHelper.ButtonFocusRectangleColor, Color.Empty);
        }
    }
}
