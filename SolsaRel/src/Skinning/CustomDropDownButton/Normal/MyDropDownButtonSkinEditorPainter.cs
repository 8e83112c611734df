/*
 * Skin painter for ordinary drop-down buttons. Text and arrow always use the dialog button text
 * colour. A focus frame is drawn unless the owner turns it off, with a different colour when the
 * button is hot.
 */
namespace SolsaRel.Skinning.CustomDropDownButton.Normal
{
    using System.Drawing;
    using System.Drawing.Imaging;
    using DevExpress.Skins;
    using DevExpress.Utils;
    using DevExpress.Utils.Drawing;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Drawing;

    public class MyDropDownButtonSkinEditorPainter : SkinEditorButtonPainter
    {
        private readonly MyDropDownButton _owner;

        public MyDropDownButtonSkinEditorPainter(ISkinProvider provider, MyDropDownButton owner) : base(provider)
        {
            _owner = owner;
        }

        protected override Color GetForeColor(EditorButtonObjectInfoArgs e)
        {
            return SkinHelper.DialogButtonTextColor;
        }

        protected override void DrawFocusRect(EditorButtonObjectInfoArgs e, Rectangle rect)
        {
            // A null owner or any setting other than False draws the frame; with no owner the
            // state comes from e.State.
            if (_owner == null || _owner.ShowFocusRectangle != DefaultBoolean.False)
            {
                var state = _owner == null ? e.State : _owner.GetViewInfo().State;

                // Same frame adjustment as the footer painter: (10,10,80,24) becomes (9,11,82,22).
                rect.Offset(-1, 1);
                rect.Height -= 2;
                rect.Width -= -2;

                var c = state.HasFlag(ObjectState.Hot) ?
                    SkinHelper.DialogButtonFocusRectangleHoverColor : 
                    SkinHelper.DialogButtonFocusRectangleNormalColor;

                e.Paint.DrawFocusRectangle(e.Graphics, rect, c, Color.Empty);
            }
        }

        protected override void DrawDropDownArrow(EditorButtonObjectInfoArgs ee, Rectangle dropDownArrowRect)
        {
            // The glyph comes from the base skin lookup; with none, no arrow is drawn.
            var glyph = GetDropDownArrowGlyph();
            if (glyph == null)
                return;
            // The arrow is tinted with the fixed dialog text colour, so its colour does not change
            // with button state, though the glyph image index still does.
            var imgAttr = ImageColorizer.GetColoredAttributes(GetForeColor(ee));

            var img = glyph.GetImages().Images[CalcDropDownArrowGlyphIndex(ee.State)];
            ee.Graphics.DrawImage(img, dropDownArrowRect, 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, imgAttr);
        }
    }
}
