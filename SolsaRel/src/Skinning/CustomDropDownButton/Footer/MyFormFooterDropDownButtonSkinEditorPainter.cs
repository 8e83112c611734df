/*
 * The skin element is looked up in the default look and feel, while the arrow glyph is read from a
 * "ButtonRalvenorFooter"-prefixed element in this painter's Provider. CalcDropDownArrowSize and
 * DrawDropDownArrow both use that glyph, and the arrow is tinted with the same state-based colour
 * as the text. The owner can also ask for the arrow to be centred in the whole button.
 */
namespace SolsaRel.Skinning.CustomDropDownButton.Footer
{
    using System.Drawing;
    using System.Drawing.Imaging;
    using DevExpress.LookAndFeel;
    using DevExpress.Utils;
    using DevExpress.Utils.Drawing;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraEditors.Drawing;
    using DevExpress.XtraEditors.ViewInfo;
    using DevExpress.Skins;
    using CustomButton.FooterCheck;
    using General;

    /// <summary>
    /// Paints footer drop-down buttons from the "ButtonRalvenorFooter" skin element outside design
    /// mode. Colour, focus frame and arrow placement follow the owning button.
    /// </summary>
    public class MyFormFooterDropDownButtonSkinEditorPainter : SkinEditorButtonPainter
    {
        /// <summary>
        /// May be null; DrawFocusRect then uses e.State, while the colour and arrow methods read
        /// the owner directly.
        /// </summary>
        private readonly MyFormFooterDropDownButton _owner;

        public MyFormFooterDropDownButtonSkinEditorPainter(ISkinProvider provider, MyFormFooterDropDownButton owner) : base(provider)
        {
            _owner = owner;
        }

        protected override Color GetForeColor(EditorButtonObjectInfoArgs e)
        {
            var state = _owner.GetViewInfo().State;
            return MyFormFooterCheckButtonSkinEditorButtonPainter.DoGetForeColor(state);
        }

        protected override void DrawFocusRect(EditorButtonObjectInfoArgs e, Rectangle rect)
        {
            // The frame is drawn unless the owner explicitly sets ShowFocusRectangle to False;
            // Default and True both draw it.
            if (_owner == null || _owner.ShowFocusRectangle != DefaultBoolean.False)
            {
                var state = _owner == null ? e.State : _owner.GetViewInfo().State;
                // The frame moves 1 px left and 1 px down, loses 2 px of height and gains 2 px of
                // width: (10,10,80,24) becomes (9,11,82,22).
                rect.Offset(-1, 1);
                rect.Height -= 2;
                rect.Width -= -2;

                // A Hot state picks the hover frame colour; any other state picks the normal one.
                var c = state.HasFlag(ObjectState.Hot) ? 
                    SkinHelper.DialogButtonFocusRectangleHoverColor : 
                    SkinHelper.DialogButtonFocusRectangleNormalColor;

                e.Paint.DrawFocusRectangle(e.Graphics, rect, c, Color.Empty);
            }
        }

        protected override SkinElement GetSkinElement(EditorButtonObjectInfoArgs e, ButtonPredefines kind)
        {
            if (DesignModeHelper.IsDesignMode)
                return base.GetSkinElement(e, kind);

            // The skin comes from the default look and feel, not from Provider.
            var skin = CommonSkins.GetSkin(UserLookAndFeel.Default.ActiveLookAndFeel);

            var returnValue = skin["ButtonRalvenorFooter"];
            return returnValue;
        }

        protected override Size CalcDropDownArrowSize(EditorButtonObjectInfoArgs e)
        {
            // DrawDropDownArrow is read by reflection; when it is false the base sizing is kept.
            if (!ReflectionHelpers.GetProperty<bool>(e, "DrawDropDownArrow"))
                return base.CalcDropDownArrowSize(e);
            return MyCalcDropDownArrowSizeCore(e);
        }

        private SkinGlyph MyGetDropDownArrowGlyph()
        {
            var skin = CommonSkins.GetSkin(Provider);
            // The element name is "ButtonRalvenorFooter" followed by the
            // CommonSkins.SkinDropDownButton2 name.
            var el = skin["ButtonRalvenorFooter" + CommonSkins.SkinDropDownButton2];

            var glyph = el.Glyph;
            return glyph;
        }

        private Size MyCalcDropDownArrowSizeCore(EditorButtonObjectInfoArgs ee)
        {
            var glyph = MyGetDropDownArrowGlyph();
            // Gives Size.Empty when the element has no glyph, so no space is reserved for an
            // arrow.
            return glyph != null ? glyph.GetImageBounds(CalcDropDownArrowGlyphIndex(ee.State)).Size : Size.Empty;
        }

        protected override void DrawDropDownArrow(EditorButtonObjectInfoArgs ee, Rectangle dropDownArrowRect)
        {
            var glyph = MyGetDropDownArrowGlyph();
            if (glyph == null)
                return;
            // Tints the glyph with the text colour so the arrow matches the label in each state.
            ImageAttributes imgAttr = ImageColorizer.GetColoredAttributes(GetForeColor(ee));
            Image img = glyph.GetImages().Images[CalcDropDownArrowGlyphIndex(ee.State)];

            // Centring uses the incoming arrow rectangle's size for the position but the glyph
            // size for width and height: a client rect (0,0,30,20) with an 8×4 arrow gives X=11,
            // Y=8.
            if (_owner.WantCenterDropDownArrow)
            {
                var sz = CalcDropDownArrowSize(ee);
                var rect = GetObjectClientRectangle(ee);
                dropDownArrowRect = new Rectangle(rect.X + (rect.Width - dropDownArrowRect.Width) / 2, rect.Y + (rect.Height - dropDownArrowRect.Height) / 2, sz.Width, sz.Height);
            }

            ee.Graphics.DrawImage(img, dropDownArrowRect, 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, imgAttr);
        }
    }
}
