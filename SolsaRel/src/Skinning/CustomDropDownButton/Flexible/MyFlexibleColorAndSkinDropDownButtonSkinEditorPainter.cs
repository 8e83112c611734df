/*
 * Paints the skinned editor button of a MyFlexibleColorAndSkinDropDownButton. It takes the text
 * colour, the focus rectangle colour and the skin element name from the owner control rather than
 * from the passed arguments. Both colours come from the state in the owner's view info, so every
 * part of one button follows the same state. The drop-down arrow glyph is looked up under the
 * owner's element name plus the standard drop-down suffix. That glyph also sizes the arrow, is
 * tinted with the text colour and can be centred in the client area.
 */
using System.Drawing;
using System.Drawing.Imaging;
using DevExpress.Skins;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using SolsaRel.General;

namespace SolsaRel.Skinning.CustomDropDownButton.Flexible
{
  public class MyFlexibleColorAndSkinDropDownButtonSkinEditorPainter : SkinEditorButtonPainter
  {
    private readonly MyFlexibleColorAndSkinDropDownButton _owner;

    public MyFlexibleColorAndSkinDropDownButtonSkinEditorPainter(ISkinProvider provider, MyFlexibleColorAndSkinDropDownButton owner) : base(provider)
    {
      _owner = owner;
    }

    protected override Color GetForeColor(EditorButtonObjectInfoArgs e)
    {
      var state = _owner.GetViewInfo().State;
      return _owner.GetForeColor(state);
    }
    protected override void DrawFocusRect(EditorButtonObjectInfoArgs e, Rectangle rect)
    {
      if (_owner.WantDrawFocusRectangle)
      {
        var state = _owner == null ? e.State : _owner.GetViewInfo().State;

        // Moves the rectangle 1 px left and 1 px down, trims 2 px off the height and, since
        // subtracting -2 adds, widens it by 2 px; e.g. (10, 10, 50, 20) becomes (9, 11, 52, 18).
        rect.Offset(-1, 1);
        rect.Height -= 2;
        rect.Width -= -2;

        Color color = _owner.GetFocusRectangleColor(state);

        e.Paint.DrawFocusRectangle(e.Graphics, rect, color, Color.Empty);
      }
      else
      {
        if (_owner == null)
        {
          base.DrawFocusRect(e, rect);
        }
      }
    }

    protected override SkinElement GetSkinElement(EditorButtonObjectInfoArgs e, ButtonPredefines kind)
    {
      if (DesignModeHelper.IsDesignMode)
      {
        return base.GetSkinElement(e, kind);
      }

      // Outside design mode the element comes from the application-wide default look and feel, not
      // from this painter's Provider, and is keyed by the owner's element name.
      var skin = CommonSkins.GetSkin(DevExpress.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel);

      var result = skin[_owner.GetSkinElementName()];
      return result;
    }
    protected override Size CalcDropDownArrowSize(EditorButtonObjectInfoArgs e)
    {
      // DrawDropDownArrow is read by reflection, by property name; when it is false the base size
      // is used and the owner's glyph is ignored.
      if (ReflectionHelpers.GetProperty<bool>(e, "DrawDropDownArrow") == false)
      {
        return base.CalcDropDownArrowSize(e);
      }

      return MyCalcDropDownArrowSizeCore(e);
    }

    private SkinGlyph MyGetDropDownArrowGlyph()
    {
      // Prefers an owner-specific arrow element, named by appending the standard drop-down suffix
      // to the owner's element name, and falls back to the common arrow element of the same skin.
      var element = CommonSkins.GetSkin(Provider)[_owner.GetSkinElementName() + CommonSkins.SkinDropDownButton2];

      if (element != null)
      {
        return element.Glyph;
      }
      return CommonSkins.GetSkin(Provider)[CommonSkins.SkinDropDownButton2].Glyph;
    }

    private Size MyCalcDropDownArrowSizeCore(EditorButtonObjectInfoArgs ee)
    {
      var dropDownArrowGlyph = MyGetDropDownArrowGlyph();

      if (dropDownArrowGlyph == null)
      {
        return Size.Empty;
      }
      // The glyph holds one image per state; the state picks the index, and that image's bounds
      // give the size.
      return dropDownArrowGlyph.GetImageBounds(CalcDropDownArrowGlyphIndex(ee.State)).Size;
    }

    protected override void DrawDropDownArrow(EditorButtonObjectInfoArgs ee, Rectangle dropDownArrowRect)
    {
      var dropDownArrowGlyph = MyGetDropDownArrowGlyph();
      if (dropDownArrowGlyph == null)
      {
        return;
      }

      // Every glyph pixel is recoloured with the owner's state colour through an ImageAttributes
      // colour matrix.
      var attibutes = ImageColorizer.GetColoredAttributes(GetForeColor(ee));
      var image = dropDownArrowGlyph.GetImages().Images[CalcDropDownArrowGlyphIndex(ee.State)];

      if (this._owner.WantCenterDropDownArrow)
      {
        // this sets in painting step the drop down arrow to the absolute center
        // the button in x and y direction...

        var arrowSize = CalcDropDownArrowSize(ee);
        var clientRect = GetObjectClientRectangle(ee);

        // Example: a client rectangle at x 0 and 100 wide with an arrow rectangle 10 wide gives nX
        // = 45; the new rectangle then takes its size from CalcDropDownArrowSize.
        int nX = clientRect.X + (clientRect.Width - dropDownArrowRect.Width) / 2;
        int nY = clientRect.Y + (clientRect.Height - dropDownArrowRect.Height) / 2;
        dropDownArrowRect = new Rectangle(nX, nY, arrowSize.Width, arrowSize.Height);
      }

      // Draws the whole source image, scaled into the target rectangle.
      ee.Graphics.DrawImage(image, dropDownArrowRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attibutes);
    }
  }
}
